/*
 * Draws an immediate-mode debug menu through OnGUI. A toggle button on the bottom edge shows the
 * build type, and when the menu is open a panel of buttons changes saved progress, currency,
 * quests, tutorials, ads and match state. Three flags switch the panel to a metadata view, a reset
 * confirmation or a cloud-wipe confirmation; each is drawn in place of the normal buttons and
 * returns early. CheatButton stacks buttons down a column through a shared Rect and closes the
 * menu before running a callback, so a callback that sets menuOn back to true keeps the menu open.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;

public class CheatMenu : MonoBehaviour
{
    bool menuOn = false;
    bool tryingToReset = false;
    bool tryingToEraseCloud = false;
    bool showingMetadata = false;

	/// <summary>
	/// The Rect is passed by ref so each call moves it down by 1.2 button heights, which leaves a
	/// gap of 0.2 heights. For example, with a height of 86 the next button sits 103.2 pixels
	/// lower. The Rect advances whether or not the button was clicked, which keeps the layout
	/// fixed.
	/// </summary>
	void CheatButton(ref Rect rect, string title, System.Action callback)
	{
		if (GUI.Button(rect, title))
        {
			menuOn = false;
			callback ();
		}
		rect.y += rect.height * 1.2f;
	}

	void OnGUI()
    {
	    // Every size scales with screen height: the font is 4% of it, and buttons are two font
	    // sizes tall and fifteen wide. On a 1080-pixel screen that gives a font of 43 and buttons
	    // 86 by 645.
	    var fontSize = (int) (Screen.height*0.04f);
        GUI.skin.label.fontSize = GUI.skin.box.fontSize = fontSize;
        GUI.skin.button.fontSize = fontSize;

        int height = fontSize * 2;
        var width = fontSize * 15;
		// The toggle sits flush with the bottom edge and is three quarters of a button height
		// tall.
		if (GUI.Button(new Rect(0, Screen.height - height * 0.75f, width, height * 0.75f), "Cheats - " + (GameManager.Instance.info.IsCloudBuild ?
		    "Cloud Build: " + GameManager.Instance.info.BuildNumber : "Manual Build")))
        {
			menuOn = !menuOn;
		}
				
		if (menuOn)
        {
			// The panel starts twelve button heights above the bottom and ends above the toggle.
			// With a height of 86 on a 1080-pixel screen, it starts at 1080 - 1032 = 48 and is
			// 1080 - 86 - 48 = 946 tall.
			float buttonY = Screen.height - height * 12;
	        var buttonYStart = buttonY;
			float buttonX = fontSize*2;

			Rect boxRect = new Rect (fontSize, buttonYStart, Screen.width - (fontSize * 2), Screen.height - height - buttonYStart);
			GUI.Box (boxRect, GUIContent.none);
			buttonYStart += fontSize*0.5f;

			Rect buttonRect = new Rect (buttonX, buttonYStart, width, height);


			// The metadata view replaces the buttons and returns early. Its text fills the panel,
			// and the Close button is pinned near the panel's bottom edge.
			if (showingMetadata)
			{
				const string tab = "      ";
				var metadata = MetaGame.Instance;
				var text = string.Empty;
				
				text += "\n" + tab + "Number of Games Completed: " + metadata.numGamesCompleted;
				text += "\n" + tab + "Social ID: " + metadata.SocialID;
				text += "\n" + tab + "Playfab ID: " + metadata.PlayfabID;
				text += "\n" + tab + "User ID: " + GameManager.Instance.info.UserID;
				text += "\n" + tab + "Original ID: " + GameManager.Instance.info.OriginalUserID;
				text += "\n" + tab + "Build #: " + GameManager.Instance.info.BuildNumber;
				text += "\n" + tab + "Coins: " + metadata.cash;
				text += "\n" + tab + "Coin Spent: " + metadata.lifetimeCoinsSpent;
				text += "\n" + tab + "Max Wave: " + metadata.maxRepelledWaves;
				// Shows 0 when there is no quest data. The data is fetched twice, once for the
				// null test and once to read the count.
				text += "\n" + tab + "Quest #: " + (metadata.GetQuestsMetagameData () != null ? metadata.GetQuestsMetagameData ().numQuest.ToString () : "0");
				text += "\n" + tab + "Purchased Ads-free: " + (metadata.GetAdsFreeContinues () ? "Yes" : "No");
				text += "\n" + tab + "Unlocked characters: " + metadata.numUnlockedCharacters;
				GUI.Box (boxRect, GUIContent.none);
				GUI.Label (boxRect, text);

		        buttonRect.y = boxRect.y + boxRect.height - height - 5f;
				CheatButton (ref buttonRect, "Close", delegate {
					showingMetadata = false;
				});
				return;
			}

			// Reset confirmation: agreeing wipes every PlayerPrefs key, including the saved audio
			// volumes, and then quits.
			if (tryingToReset)
			{
				CheatButton (ref buttonRect, "NO, KEEP MY PROGRESS!", delegate {
					tryingToReset = false;
				});

				CheatButton (ref buttonRect, "YES I WANT TO RESET", delegate {
					tryingToReset = false;
					PlayerPrefs.DeleteAll ();
					GameManager.Instance.Quit();
				});

				return;
			}

			if (tryingToEraseCloud)
			{
				CheatButton (ref buttonRect, "NO, KEEP MY PROGRESS!", delegate {
					tryingToEraseCloud = false;
				});
				
				return;
			}




			// Buttons that open a sub-view set menuOn back to true, undoing CheatButton's close,
			// so the panel stays up to show that view.
			CheatButton (ref buttonRect, "Reset all (warning!)", delegate {
				tryingToReset = true;
				menuOn = true;
			});
			
			CheatButton (ref buttonRect, "Add $100k", delegate {
				MetaGame.Instance.cash += 100000;
			});

            CheatButton(ref buttonRect, "Add $10m", delegate
            {
                MetaGame.Instance.cash += 10000000;
            });

			CheatButton (ref buttonRect, "Unlock all characters", delegate 
			{
				foreach ( var character in ConfigData.Instance.data.characters)
				{
					// Unlocking is done by setting the numTokens skill to 9999 for each configured
					// character.
					MetaGame.Instance.SetCharacterSkill(character.Key, "numTokens", 9999);
				}
			});
			
			CheatButton (ref buttonRect, "Unlock all items", delegate 
			{
				foreach ( var item in ConfigData.Instance.data.customization)
				{
					MetaGame.Instance.SetItemTokens(item.Key, item.Value.numTokensToUnlock);
				}
				
				// An open screen is refreshed only if it exists, so the change appears without
				// reopening it.
				if ( CustomizeUI.HasInstance ) CustomizeUI.Instance.RefreshUI();
			});
			
			CheatButton (ref buttonRect, "Upgrade all Skills +1", delegate {				
				foreach ( var character in ConfigData.Instance.data.characters)
				{
					// SkillTypes is walked with a non-generic enumerator, so each element is cast
					// to string. Every skill of every character goes up by one.
					System.Collections.IEnumerator skills = SkillTypes.GetEnumerator();
					while (skills.MoveNext())
					{
						string skill = (string)skills.Current;
						var currentValue = MetaGame.Instance.GetCharacterSkill(character.Key, skill);
						MetaGame.Instance.SetCharacterSkill(character.Key, skill, currentValue + 1);
					}
				}
				
				if ( StoreUI.HasInstance ) StoreUI.Instance.RefreshUI();
			});

            CheatButton(ref buttonRect, "Skip current quests set", delegate
            {
                Quests.Instance.GenerateNewQuests();
                GameManager.Instance.notifications.notificationSender.UnblockConfirmationCheck();
            });

            CheatButton(ref buttonRect, "Complete current quests", delegate
            {
                foreach (var quest in Quests.Instance.currentQuests)
                {
                    Quests.Instance.QuestCompleted(quest);
                }
                GameManager.Instance.notifications.notificationSender.UnblockConfirmationCheck();
            });

		    CheatButton (ref buttonRect, "Allow quests replace by ad", delegate {
				// DateTime.MinValue lies before any real time, so a comparison against the current
				// time treats the replacement wait as already over.
				Quests.Instance.metagameData.resetTimeForUsingQuestReplacementAgain = System.DateTime.MinValue;
		    });

			// The second column starts at half the screen width and goes back up to the panel top,
			// half a font size down, which lines it up with the first column's first button.
			buttonY += fontSize*0.5f;
            buttonX += (Screen.width / 2);
			buttonRect = new Rect (buttonX, buttonY, width, height);

			CheatButton (ref buttonRect, "Skip all tutorials", delegate 
			{
				// Marks every tutorial flag as done, unlocks two characters by key, then quits the
				// game.
				MetaGame.Instance.IsCompletedTutorial = true;
                MetaGame.Instance.IsFirstPlayDone = true;
                MetaGame.Instance.IsInitialHintsDone = true;
                MetaGame.Instance.IsTutorialShrineCoinsDone = true;
                MetaGame.Instance.IsCharacterLimitTutorialDone = true;
                MetaGame.Instance.IsUpgradesTutorialDone = true;
                MetaGame.Instance.IsShowShrineTutorial = false;
                MetaGame.Instance.IsShowUpgradesTutorial = false;
				MetaGame.Instance.SetCharacterSkill("smallNinja", "isUnlocked", 1);
				MetaGame.Instance.SetCharacterSkill("teleportBear", "isUnlocked", 1);
				GameManager.Instance.Quit();
			});

		    // The label names what a click will do, based on the current fake-ads setting.
		    CheatButton (ref buttonRect, AdsManager.Instance.showFakeAds ? "Allow Ads" : "Show fake ads", delegate
		    {
		        AdsManager.Instance.showFakeAds = !AdsManager.Instance.showFakeAds;
		    } );

		    CheatButton (ref buttonRect, "Test notification in 60s", delegate 
			{
                // Schedules a local notification for one minute from now through the notification
                // sender.
                GameManager.Instance.notifications.notificationSender.SendNotification("Bushido Bear Test Notification", "If life gives you melons, you're probably dyslexic.", DateTime.Now.AddMinutes(1));
		    });

			CheatButton (ref buttonRect, "Force exception", delegate {
				// Throws on purpose from inside the GUI callback. CheatButton has already cleared
				// menuOn before this runs.
				throw new System.Exception("Testing exception through cheat menu");
			});
			
		    CheatButton (ref buttonRect, "Show metadata thingies", delegate {
				showingMetadata = true;
				menuOn = true;
			});

            // Offered only while the social platform reports an authenticated local user.
            if (Social.localUser.authenticated)
            {
				CheatButton(ref buttonRect, "Wipe Cloud Save Contents", delegate {
				    tryingToEraseCloud = true;
					menuOn = true;
				});
            }

			// Match-related buttons appear only while a Match exists with the parts they need, so
			// outside a match the second column is shorter.
			if (Match.HasInstance && Match.Instance.player != null)
				CheatButton (ref buttonRect, Match.Instance.player.invincible ? "Not Invincible" : "Invincible", delegate 
				{
					Match.Instance.player.invincible = !Match.Instance.player.invincible;
					menuOn = false;
				});

			if ( Match.HasInstance && Match.Instance.stageManager != null && Match.Instance.stageManager.hordeManager != null ) {
				CheatButton (ref buttonRect, "Skip horde", delegate {
					Match.Instance.stageManager.hordeManager.Skip ();
					// Keeps the menu open so the horde can be skipped again without reopening it.
					menuOn = true;
				});
			}
			if ( Match.HasInstance && Match.Instance.arena != null )
			{
				CheatButton (ref buttonRect, "Regen arena", delegate {
					Match.Instance.arena.GenerateDecorations ();
				});
			}
		}
	}
}
