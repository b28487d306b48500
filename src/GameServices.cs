/*
 * Panel for PlayGameServices with sign-in, leaderboards and achievements buttons. The button
 * actions only set flags, and Update makes the matching call on the next frame, one call per
 * frame. Static authentication and sign-out handlers set the static _refresh flag, which makes
 * Update re-run SetupForAuthenticationState to show or hide buttons for the signed-in state.
 */
using UnityEngine;

public class GameServices : MonoBehaviour
{
    public ButtonIcon SignInButton;
    public ButtonIcon LeaderboardsButton;
    public ButtonIcon AchievementsButton;

    private bool _showSignIn = false;
    private bool _showAchievements = false;
    private bool _showLeaderboards = false;

    /// <summary>
    /// Static because the static event handlers set it; any live instance picks it up in Update.
    /// </summary>
    private static bool _refresh = false;

    void Start( )
    {
        _refresh = false;
        _showSignIn = false;
        _showAchievements = false;
        _showLeaderboards = false;
        SetupForPlatform();
        SetupForAuthenticationState();
        // Removed before adding, so repeated Starts leave a single subscription.
        GPGManager.userSignedOutEvent -= SignedOut;
        GPGManager.userSignedOutEvent += SignedOut;
    }

    void Update( )
    {
        // The else-if chain handles at most one request per frame; a second pending flag waits for
        // the next frame.
        if (_showSignIn) {
            ShowSignIn();
        } else if (_showAchievements) {
            ShowAchievements();
        } else if (_showLeaderboards) {
            ShowLeaderboards();
        }
        if (_refresh) {
            SetupForAuthenticationState();
        }
    }

    private void ActionSignIn()
    {
        _showSignIn = true;
    }

    private void ActionLeaderboards( )
    {
        _showLeaderboards = true;
    }

    private void ActionAchievements( )
    {
        _showAchievements = true;
    }

    private void ShowSignIn( )
    {
        _showSignIn = false;
        // Only a user who is not signed in starts authentication, and the result comes back
        // through the static handlers.
        if (!PlayGameServices.isSignedIn()) { // Connect
            // Taken off first, so neither this button nor the start's silent sign-in adds them twice.
            GPGManager.authenticationSucceededEvent -= gameServicesAuthenticated;
            GPGManager.authenticationFailedEvent -= gameServicesFailedToAuthenticate;
            GPGManager.authenticationSucceededEvent += gameServicesAuthenticated;
            GPGManager.authenticationFailedEvent += gameServicesFailedToAuthenticate;
            PlayGameServices.authenticate();
        } else {
            Debug.LogError("Already signed in to Game Services");
        }
    }

    private void ShowLeaderboards( )
    {
        _showLeaderboards = false;
        if (PlayGameServices.isSignedIn()) {
            PlayGameServices.showLeaderboards();
        } else {
            Debug.LogError("Cannot show leaderboards without authenticating");
        }
    }
    
    private void ShowAchievements( )
    {
        _showAchievements = false;
        if (PlayGameServices.isSignedIn()) {
            PlayGameServices.showAchievements();
        } else {
            Debug.LogError("Cannot show achievements without authenticating");
        }
    }

    private void SetupForPlatform( )
    {
        gameObject.SetActive(true);

        // ButtonIcon copies IconName and IconNamePress into its sprite names in its own Start;
        // Refresh then shows the current names.
        AchievementsButton.IconName = "icn_achievement_google";
        AchievementsButton.IconNamePress = "icn_achievement_google_press";
        AchievementsButton.Refresh();

        LeaderboardsButton.IconName = "icn_leaderboard_google";
        LeaderboardsButton.IconNamePress = "icn_leaderboard_google_press";
        LeaderboardsButton.Refresh();

        SignInButton.IconName = "icn_googleplay";
        SignInButton.IconNamePress = "icn_googleplay_press";
        SignInButton.Refresh();
    }

    private void SetupForAuthenticationState( )
    {
        bool showAuth = false;
        bool authLocked = true;

        // Google Play Services
        showAuth = PlayGameServices.isSignedIn();
        // authLocked is always true here, so the sign-in button stays active and is locked only
        // once the user is signed in.
        authLocked = true;

        // Leaderboards and achievements appear only while signed in.
        AchievementsButton.gameObject.SetActive(showAuth);
        LeaderboardsButton.gameObject.SetActive(showAuth);
        SignInButton.gameObject.SetActive(authLocked || showAuth);
        SignInButton.SetLocked(showAuth);
        _refresh = false;
    }

    public static void SignedOut()
    {
        // Drops the achievement callbacks and asks the panel to redraw as signed out.
        Achievements.UnregisterCallback();
        _refresh = true;
    }

    public static void gameServicesAuthenticated(string userId)
    {
        Achievements.RegisterCallbacks();
        Debug.Log("Authenticated with game services");
        // First sign-in for this player: every achievement is rechecked and the user id stored, so
        // later sign-ins take the queue branch instead.
        if (!Achievements.IsPlayerAuthSaved()) {
            Achievements.RecheckAll();
            Achievements.SavePlayerAuth(userId);
        } else {
            // Process any queue from before sign-in
            Achievements.ProcessQueue();
        }
        _refresh = true;
    }
    
    public static void gameServicesFailedToAuthenticate(string error)
    {
        Debug.Log("Failed to authenticate with game services because " + error);
    }
}
