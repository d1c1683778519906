/*
 * Developer overlay for testing a match. A left-button drag whose world-space z grows by more than
 * 10 between press and release opens an IMGUI panel. Its buttons reload settings from the server,
 * start an all-AI game, unlock levels and units, grant currency and gold, force a win, kill units,
 * clear saved prefs, change the time scale and toggle building invulnerability. Update watches for
 * the gesture and sets the visibility flag that OnGUI reads on every GUI pass. Start removes the
 * whole object in release builds.
 */
using UnityEngine;

public class DebugMenu : MonoBehaviour
{
        /// <summary>
        /// Screen-pixel origin of the panel; the buttons sit on a 100-pixel grid offset from this
        /// point.
        /// </summary>
        private int startX = 150;
        private int startY = 20;

        private bool _visible = false;

        /// <summary>
        /// True from a mouse press until its release, while the open gesture is being tracked.
        /// </summary>
        private bool _registerMovement = false;
        /// <summary>
        /// World-space point under the cursor at press time, compared with the point at release.
        /// </summary>
        private Vector3 _downStartPosition;

    void Start()
    {
        if (MelneVelManager.Current.releaseBuild)
        {
            Destroy(gameObject);
        }
    }


    void OnGUI()
    {
       

        if (_visible)
        {
            // Label-only button showing the game version and the active config version; a click on
            // it is ignored.
            GUI.Button(new Rect(startX + 600, startY, 100, 50), AppManager.Current.gameVersionNumber + " (" + CRGameSettingsManager.Current.GetActiveGameSettings().configVersion +")");

            if (GUI.Button(new Rect(startX + 550, startY, 50, 50), "[ X ]"))
            {
                HideDebugMenu();
            }

            if (GUI.Button(new Rect(startX, startY, 100, 100), "Reload Conf"))
            {
                // Runs asynchronously; the callback shows either the newly loaded config version
                // or an error box.
                CRGameSettingsManager.Current.LoadSettingsFromSR((success) =>
                {
                    if (success)
                    {
                        MsgBox.Show("Loaded game settings from server: " + CRGameSettingsManager.Current.GetActiveGameSettings().configVersion);
                    }
                    else
                    {
                        MsgBox.Show("Could not get conf");
                    }
                });    
            }

            if (GUI.Button(new Rect(startX + 100, startY, 100, 100), "All AI Mode"))
            {
                // The session mode is set before loading so that the random level starts in all-AI
                // mode.
                AppManager.Current.activeGameSessionMode = GameSessionMode.AllAI1337Mode;
                AppManager.Current.GoToLevel(Levels.GetRandomLevel());
                HideDebugMenu();
            }

            if (GUI.Button(new Rect(startX + 200, startY, 100, 100), "Unlock all levels"))
            {
                var levelSettings = CRGameSettingsManager.Current.GetActiveGameSettings().levelSettings;

                foreach (var level in levelSettings)
                {
                    foreach (var dif in level.difficultySettings)
                    {
                        // Marks every difficulty of every configured level as completed with no
                        // challenge mode, passing 9999 and 0 as the last two arguments.
                        AppManager.Current.currentPlayerProfile.RegisterCompletedLevel(level.level, dif.difficultyMode, ChallengeMode.None, false, 9999, 0);
                    }
                }
            }

            if (GUI.Button(new Rect(startX + 300, startY, 100, 100), "Unlock all units"))
            {
                foreach (var unit in CRGameSettingsManager.Current.GetActiveGameSettings().unitSettings.units)
                {
                    // Each unit goes through the profile's normal purchase call, and whether it
                    // succeeds is not checked here.
                    AppManager.Current.currentPlayerProfile.TryToPurchaseUnit(unit.unitType);
                }                
            }

            if (GUI.Button(new Rect(startX + 400, startY, 100, 100), "+1000 diamonds"))
            {
                AppManager.Current.currentPlayerProfile.AddGoldbars(1000);
            }

            if (GUI.Button(new Rect(startX, startY + 100, 100, 100), "+100 gold left"))
            {
                if (PlayerManager.Current != null)
                {
                    var leftPlayer = PlayerManager.Current.GetPlayerOnSide(PlayerSide.Left);
                    leftPlayer.AddRemovePlayerResources(100);
                    // Broadcasts the change so that listeners refresh; the right-side button does
                    // the same for the other player.
                    Messenger<Player>.Invoke("NotifyPlayerResourcesUpdated", leftPlayer);
                }
            }

            if (GUI.Button(new Rect(startX + 100, startY + 100, 100, 100), "+100 gold right"))
            {
                if (PlayerManager.Current != null)
                {
                    var rightPlayer = PlayerManager.Current.GetPlayerOnSide(PlayerSide.Right);
                    rightPlayer.AddRemovePlayerResources(100);
                    Messenger<Player>.Invoke("NotifyPlayerResourcesUpdated", rightPlayer);
                }
            }

            if (GUI.Button(new Rect(startX + 200, startY + 100, 100, 100), "Win left"))
            {
                if (PlayerManager.Current != null)
                {
                    var rightPlayer = PlayerManager.Current.GetPlayerOnSide(PlayerSide.Right);
                    // A left win is forced by dealing 10000 piercing damage as a crit to the right
                    // home base at its first attack zone, with no attacker.
                    rightPlayer.homeBase.Damage(0, 10000, true, null, rightPlayer.homeBase.attackZones[0]);
                }
            }

            if (GUI.Button(new Rect(startX + 300, startY + 100, 100, 100), "Win right"))
            {
                if (PlayerManager.Current != null)
                {
                    var leftPlayer = PlayerManager.Current.GetPlayerOnSide(PlayerSide.Left);
                    leftPlayer.homeBase.Damage(0, 10000, true, null, leftPlayer.homeBase.attackZones[0]);
                }
            }

            if (GUI.Button(new Rect(startX + 400, startY + 100, 100, 100), "Remove unit caps"))
            {
                if (PlayerManager.Current != null)
                {
                    foreach (var unit in CRGameSettingsManager.Current.GetActiveGameSettings().unitSettings.units)
                    {
                        // Writes the cap straight into the active settings' unit entries.
                        unit.unitCap = 9999;
                    }
                }
            }

            if (GUI.Button(new Rect(startX, startY + 200, 100, 100), "Kill all\n units"))
            {
                if (UnitManager.Current != null)
                {
                    var aliveUnits = UnitManager.Current.GetAllAliveUnits();
                    foreach (var unit in aliveUnits)
                    {
                        // 1000 base and 1000 piercing damage with no crit, aimed at each unit's
                        // own attack zone.
                        unit.Damage(1000, 1000, false, null, unit.GetAttackZone((UnitBase)unit));
                    }
                }
            }

            if (GUI.Button(new Rect(startX + 100, startY + 200, 100, 100), "Clear Play.Prefs"))
            {
                // Saving on quit is switched off before the wipe, so closing the app does not
                // write the profiles back into the cleared prefs.
                PlayerProfileManager.Current.saveProfilesOnApplicationQuit = false;
                PlayerPrefs.DeleteAll();
            }

            if (GUI.Button(new Rect(startX + 200, startY + 200, 100, 100), "T-scale++ ("+Time.timeScale+")"))
            {
                // Steps of 3 clamped to 1..50: from 1 the scale goes 4, 7, … 49, then 52 clamps to
                // 50.
                Time.timeScale = Mathf.Clamp(Time.timeScale + 3, 1, 50);
            }

            if (GUI.Button(new Rect(startX + 300, startY + 200, 100, 100), "T-scale-- (" + Time.timeScale + ")"))
            {
                // From 50 the scale goes 47, 44, … 2, then -1 clamps to 1.
                Time.timeScale = Mathf.Clamp(Time.timeScale - 3, 1, 50);
            }

            if (GUI.Button(new Rect(startX + 400, startY + 200, 100, 100), "Toggle\nInvuln. \n buildings"))
            {
                // Each structure's flag is flipped on its own, so structures that start out of
                // step stay out of step.
                var players = PlayerManager.Current.GetAllPlayers();
                foreach (var player in players)
                {
                    player.homeBase.Indestructible = !player.homeBase.Indestructible;
                    player.magicTower.Indestructible = !player.magicTower.Indestructible;
                    player.missileTower.Indestructible = !player.missileTower.Indestructible;
                }
            }
        }
    }

    void Update()
    {
            // A press starts tracking; because of the else-if, the release is only checked on a
            // later frame.
            if (!_registerMovement && Input.GetMouseButtonDown(0))
            {
                _registerMovement = true;
                _downStartPosition = Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
            }
            else if (_registerMovement && Input.GetMouseButtonUp(0))
            {
                 _registerMovement = false;

                 var currentPos = Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
                 // Only the z difference counts. Pressing at z=2 and releasing at z=13 gives 11
                 // and opens the menu, while a drag the other way never opens it.
                 var dist = currentPos.z - _downStartPosition.z;
                 if (dist > 10)
                 {
                     ShowDebugMenu();
                 }
               
            }
    }

    public void OnSetupForRelease()
    {
        // Deactivates the object, whereas Start destroys it in release builds.
        gameObject.SetActive(false);
    }

    private void ShowDebugMenu()
    {
        _visible = true;
    }

    private void HideDebugMenu()
    {
        _visible = false;
    }
}
