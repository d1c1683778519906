/*
 * Draws a debug panel of tall buttons that drive Google Play Game Services and the game services
 * manager by hand. Each OnGUI pass switches the plugin's debug log off and lays the buttons out
 * between beginColumn and endColumn calls from the Prime31 base class. A click's action runs on
 * the same GUI pass that reports it. The panel can sign in, sign out, show achievements, trigger a
 * sync test and wipe locally stored data.
 */
using System;
using UnityEngine;
using Prime31;

public class GameServicesTesting : MonoBehaviourGUI
{
	public GameServicesTesting()
	{
	}

	public static void authenticationSucceededEvent(string obj)
	{
		Debug.Log("??????????????? AUTH SUCEEDED EVENT ???????????????????");




	}

	void Start()
	{
	}

	#region Google Launch


	void HandleGPGManagerincrementAchievementFailedEvent (string arg1, string arg2)
	{
		Debug.Log("----> increment failed "+arg1+"->"+arg2);

	}

	void HandleGPGManagerincrementAchievementSucceededEvent (string arg1, bool arg2)
	{
		Debug.Log("----> increment suceeded "+arg1+"->"+arg2);
	}

	void HandleGPGManagerreloadDataForKeySucceededEvent (string obj)
	{
		Debug.Log("??????????????? RELOAD DATA FOR KEY: "+obj+" ???????????????????");
	}

	private void Init ()
	{
	}
	
	void OnGUI()
	{
		// OnGUI runs many times per frame, so this call is repeated on every pass, not once.
		PlayGameServices.enableDebugLog(false);
		beginColumn();

		if( DbgButton( "Auth" ) )
		{
			Debug.Log("Trying to auth");
		

			// Sign-in is only requested when nobody is signed in; otherwise a message box reports
			// the existing sign-in.
			if(!PlayGameServices.isSignedIn())
			{

				PlayGameServices.authenticate();
			}
			else
			{
				Debug.Log("Was already logged in");
				MsgBox.Show("Was already logged in!", true);
			}
		}
		if( DbgButton( "Show Achievements" ) )
		{
			Debug.Log("Trying to show");
			
			PlayGameServices.showAchievements();
		}
		if( DbgButton( "Inc score" ) )
		{
		}
		if( DbgButton( "Show Achievements (GC)" ) )
		{
		}
		
		
		endColumn(true);
		
		if( DbgButton( "Show Leaderboards (Google)" ) )
		{
		}
		if( DbgButton( "SYNC!" ) )
		{
			GameServicesManager.Current._DEBUG_TEST_SYNC();
		}
		if( DbgButton( "Initialize" ) )
		{
			Init();
		}

		if( DbgButton( "Authenticate!" ) )
		{
			GameCenterBinding.authenticateLocalPlayer();
		}
		
		if( DbgButton( "Wipe Local Data!" ) )
		{
			// Fresh GameAchievements and GameLeaderboards instances are passed to the manager's
			// wipe routine.
			GameServicesManager.Current._DEBUG_WIPE_LOCAL_DATA(new GameAchievements(),new GameLeaderboards());
		}
		
		if( DbgButton( "Log Out!" ) )
		{
			PlayGameServices.signOut();
		}

		endColumn(false);
		
		
		
		
	}

	#endregion
	
	public bool DbgButton( string text )
	{
		// Three newlines above and below the label make each button several lines tall.
		return GUILayout.Button( "\n\n\n" + text + "\n\n\n" );
	}

}
