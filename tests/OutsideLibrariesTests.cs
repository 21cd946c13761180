/*
 * Checks code built on outside libraries and the game's config format: the hash signature helper,
 * ConfigPreloader reading the shipped config files, InstanceInfo's version and user id stored in
 * the profile, and the Soomla store path through Market and SoomlaMediator. Most tests reset the
 * engine on a new temporary folder; a second Reset on the same folder stands for a restart.
 */
using System;
using System.Collections;
using System.IO;
using Soomla.Store;
using UnityEngine;
using Xunit;

public class OutsideLibrariesTests {
	static string Fresh() => Directory.CreateTempSubdirectory("outside-libs-").FullName;

	static void LoadConfigs(Action done = null) {
		// Load is a coroutine; draining MoveNext runs it to its end at once, so the callback has
		// run when this returns.
		IEnumerator load = new ConfigPreloader().Load(done);
		while (load.MoveNext()) {}
	}

	[Fact]
	public void HashSignatureIsLowercaseHexHmacMd5() {
		// RFC 2104's test vector.
		Assert.Equal("750c783e6ab0b503eaa86e310a5db738", Utils.ComputeHashSignature("Jefe", "what do ya want for nothing?"));
	}

	[Fact]
	public void PreloaderFillsConfigDataFromTheShippedFilesBeforeItsCallback() {
		Engine.Reset(Fresh());
		bool done = false;
		LoadConfigs(() => done = true);
		Assert.True(done);
		ConfigDataVariant data = ConfigData.Instance.data;
		Assert.Equal(new Vector3(0, 0, -10), data.cameraPosition);
		Assert.Equal(2, data.maxNumContinues);
		PlayerData ninja = data.characters["smallNinja"];
		// smallNinja uses the bear prefab at scale 0.8, while bear itself is at 1.
		Assert.Equal(("smallNinja", 0.8f, "bear"), (ninja.key, ninja.scale, ninja.prefabName));
		Assert.Equal(1f, data.characters["bear"].scale);
		Assert.NotEmpty(data.randomQuests);
		Assert.NotEmpty(data.arenas);
	}

	[Fact]
	public void PreloaderFailsOnAKeyNoFieldMatchesExactlyNamingFileAndKey() {
		Engine.Reset(Fresh());
		// The whole resources tree is copied, so the line appended below changes only the copy.
		string resources = Fresh(), kept = Engine.ResourcesPath;
		foreach (string file in Directory.GetFiles(kept, "*", SearchOption.AllDirectories)) {
			string copy = Path.Combine(resources, Path.GetRelativePath(kept, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		// Differs from the field cameraOrthographicSize only in case.
		File.AppendAllText(Path.Combine(resources, "Configs", "general.bytes"), "\nCameraOrthographicSize: 3\n");
		try {
			// The engine reads configs from the copy; finally restores the shipped path for later
			// tests.
			Engine.ResourcesPath = resources;
			// A key must match a field name exactly, case included, and the error names both the
			// file and the key.
			Exception e = Assert.ThrowsAny<Exception>(() => LoadConfigs());
			Assert.Contains("general.bytes", e.Message);
			Assert.Contains("CameraOrthographicSize", e.Message);
		} finally {
			Engine.ResourcesPath = kept;
		}
	}

	[Fact]
	public void InstanceInfoParsesTheGameVersionAndKeepsTheUserIdAcrossRestarts() {
		string profile = Fresh();
		Engine.Reset(profile);
		var first = new InstanceInfo();
		// Version 1.3.0 is stored as "01.03.00", two digits per part.
		Assert.Equal((1, 3, 0), (first.SemanticVersion.Major, first.SemanticVersion.Minor, first.SemanticVersion.Patch));
		Assert.True(first.IsFirstInstall);
		Assert.False(string.IsNullOrEmpty(first.UserID));
		Assert.Equal("01.03.00", first.InstallVersion);
		// Same folder: the second instance reads the saved id, is no first install, and keeps the
		// first id as the original.
		Engine.Reset(profile);
		var second = new InstanceInfo();
		Assert.False(second.IsFirstInstall);
		Assert.Equal(first.UserID, second.UserID);
		Assert.Equal(first.UserID, second.OriginalUserID);
	}

	[Fact]
	public void StoreAnswersAPurchaseUnpaidThroughTheMediatorAndKeepsNothing() {
		Engine.Reset(Fresh());
		var managers = new GameObject("managers");
		managers.AddComponent<Market>();
		SoomlaMediator mediator = managers.AddComponent<SoomlaMediator>();
		// A frame lets both components start up before the purchase.
		Engine.Frame();
		string cancelled = null;
		mediator.PurchaseCancelled += id => cancelled = id;
		mediator.PurchaseSuccessful += (id, transaction, restoring) => Assert.Fail("paid");
		// Without TestPaysPurchases the purchase is unpaid: the mediator reports it cancelled with
		// the item id, and nothing is kept under the unverified-transactions key.
		StoreInventory.BuyItem(Market.BIG_TOKEN_PACK_ID);
		Assert.Equal(Market.BIG_TOKEN_PACK_ID, cancelled);
		Assert.False(PlayerPrefs.HasKey("store-unverified-transactions"));
	}

	[Fact]
	public void APaidPurchaseNotYetVerifiedIsKeptAndVerifiedAgainAfterARestart() {
		string profile = Fresh();
		Engine.Reset(profile);
		var market = new GameObject("managers").AddComponent<Market>();
		market.gameObject.AddComponent<SoomlaMediator>();
		Engine.Frame();
		// The flag is static, so finally clears it even if the purchase throws.
		SoomlaStore.TestPaysPurchases = true;
		try {
			StoreInventory.BuyItem(Market.SMALL_TOKEN_PACK_ID);
		} finally {
			SoomlaStore.TestPaysPurchases = false;
		}
		// A restart on the same profile; initializing the store is expected to verify the kept
		// purchase again.
		Engine.Reset(profile);
		market = new GameObject("managers").AddComponent<Market>();
		SoomlaMediator mediator = market.gameObject.AddComponent<SoomlaMediator>();
		string started = null;
		mediator.VerificationStarted += (product, transaction) => started = product + ":" + transaction;
		SoomlaStore.Initialize(market);
		Assert.StartsWith(Market.SMALL_TOKEN_PACK_ID + ":", started);
		// The part after the colon, the transaction, must not be empty.
		Assert.True(started.Length > Market.SMALL_TOKEN_PACK_ID.Length + 1);
	}
}
