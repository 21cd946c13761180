// Stands in for GUIDUtils (the analytics SDK's native device-id bridge): this device has one fixed id of each kind.
public static class GUIDUtils {
	public static string GenerateMachineID() => "standin-machine-id";
	public static string GetAndroidID() => "standin-android-id";
	public static string GetAndroidIMEI() => "standin-imei";
	public static string GetiOSAdvertisingId() => "standin-idfa";
	public static string GetiOSOpenUDID() => "standin-open-udid";
	public static string GetiOSVendorId() => "standin-idfv";
}
