// Stands in for xBrainLab's portable HMACMD5: hands on to System.Security.Cryptography.HMACMD5.
namespace xBrainLab.Security.Cryptography {
	public class HMACMD5 : System.Security.Cryptography.HMACMD5 {
		public HMACMD5(byte[] key) : base(key) {}
	}
}
