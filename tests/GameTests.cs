/*
 * Drives the game end to end: each test feeds action lines to the game, splits the printed output
 * into frames and checks for expected screen lines. Part 0 holds output before the first frame;
 * part k holds the screen after k minus one actions, followed by whatever the next action and the
 * following Update print. Most tests run the built game as a separate process, so its static state
 * starts fresh each time; one test calls Program.Main in-process to queue store answers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public class GameTests {
    const string Failed = "ConnectionText \"Failed to connect to server, try again later.\"";

    /// <summary>
    /// Starts dotnet on Game.dll with the settings as arguments, then writes all actions and closes
    /// input so the game's read loop ends and ReadToEnd returns.
    /// </summary>
    static string[] Run(string actions, params string[] settings) {
        var game = Process.Start(new ProcessStartInfo("dotnet", settings.Prepend("Game.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true });
        game.StandardInput.Write(actions);
        game.StandardInput.Close();
        return game.StandardOutput.ReadToEnd().Split("==");
    }

    /// <summary>
    /// Each expected text must equal a whole line of the screen, not just part of one.
    /// </summary>
    static void Shows(string screen, params string[] lines) {
        foreach (var line in lines) {
            Assert.Contains(line, screen.Split('\n'));
        }
    }

    [Fact]
    public void LobbyConnectsAndShowsTheProMenu() {
        Shows(Run("")[1], "ConnectionText \"Connecting to server...\"", "RetryButton (hidden)", "LobbyHolder", "LoadingHolder (hidden)", "ProMenu", "InfoBottomText \"Alpha build\"");
    }

    [Fact]
    public void OfflineLobbyShowsAtOnce() {
        Shows(Run("", "OfflineMode")[1], "ConnectionText \"\"", "LobbyHolder", "LoadingHolder (hidden)", "ProMenu");
    }

    [Fact]
    public void FailedConnectionOffersRetry() {
        var screens = Run("Lobby Connect\n", "NotSet");
        Shows(screens[1], Failed, "RetryButton");
        // With no host set the connection fails; the part then ends with what the Lobby Connect
        // action and the next Update printed.
        Assert.EndsWith("Connecting\nfailed to connect\n", screens[1]);
        Shows(Run("Lobby OnCustomAuthenticationFailed denied\n")[2], Failed, "RetryButton");
    }

    [Fact]
    public void StartingAgainReconnects() {
        Assert.EndsWith("Connecting\nJoined room\nFound: 0 servers!\n", Run("Lobby Start\n")[1]);
    }

    [Fact]
    public void QuickPlayJoinsAFreeRoomOrCreatesOne() {
        Shows(Run("room Arena 1 4\nLobby JoinRandomRoom\n")[3], "level MP_Game", "room Arena 2/4 {}");
        // Duel is full, so quick play creates a room instead; its generated name is checked only
        // as word characters.
        Assert.Matches("level MP_Game\nurl \nroom \\w+ 1/4 {}", Run("room Duel 2 2\nLobby JoinRandomRoom\n")[3]);
    }

    [Fact]
    public void ServerListShowsEachRoom() {
        var screens = Run("room Arena 1 4\nroom Duel 2 2\nBrowser GetServers\n");
        Shows(screens[1], "NoServerFound");
        Shows(screens[2], "NoServerFound (hidden)", "RoomEntry(Clone) \"Arena\" \"1/4\" open");
        Shows(screens[4], "RoomEntry(Clone) \"Arena\" \"1/4\" open", "RoomEntry(Clone) \"Duel\" \"2/2\" open");
        // Three parts when split on RoomEntry means exactly two entries, one per room.
        Assert.Equal(3, screens[4].Split("RoomEntry").Length);
    }

    [Fact]
    public void ClickingARoomSelectsThenJoinsIt() {
        // Trace: JoinRoom with nothing selected shows a popup (part 4); the first click on Duel
        // selects it and the second tries to join the full room (part 7); the first click on Arena
        // selects it (part 8) and the second joins, giving 2/4 (part 9).
        var screens = Run("room Arena 1 4\nroom Duel 2 2\nBrowser JoinRoom\nBrowser GetServers\nclick Duel\nclick Duel\nclick Arena\nclick Arena\n");
        Assert.Contains("PopupText \"No room selected", screens[4]);
        Assert.Contains("PopupText \"Server is full", screens[7]);
        Shows(screens[8], "RoomEntry(Clone) \"Arena\" \"1/4\" open selected", "RoomEntry(Clone) \"Duel\" \"2/2\" open", "room none");
        Shows(screens[9], "RoomLoadingScreen", "level MP_Game", "room Arena 2/4 {}");
        // A closed room is not joined: the exact line "level " appears only while no level name is
        // set.
        Shows(Run("room Vault 1 3 closed\nclick Vault\nclick Vault\n")[4], "level ");
    }

    [Fact]
    public void CreatedRoomIsEntered() {
        Shows(Run("Browser CreateUnprotectedRoom Arena 6\n")[2], "level MP_Game", "room Arena 1/6 {}");
    }

    [Fact]
    public void ProtectedRoomIsListedAsProtected() {
        Shows(Run("Browser CreateProtectedRoom Vault key 3\nBrowser GetServers\n")[3], "level MP_Game", "room Vault 1/3 closed {[password, key]}", "RoomEntry(Clone) \"Vault\" \"1/3\" protected");
    }

    [Fact]
    public void SpaceResetsToFreeOnlyInTheEditor() {
        // The Space reset to the free menu happens only on WindowsEditor; the default platform
        // keeps the pro menu.
        Shows(Run("key Space\n", "WindowsEditor")[2], "FreeMenu", "ProMenu (hidden)");
        Shows(Run("key Space\n")[2], "ProMenu");
    }

    [Fact]
    public void UnpaidPurchaseKeepsTheFreeMenu() {
        var screen = Run("key Space\nLobby BuyProVersion\n", "WindowsEditor")[3];
        Shows(screen, "FreeMenu", "Popup");
        Assert.Contains("PopupText \"Woops!", screen);
    }

    [Fact]
    public void StoreAnswersReachTheLobby() {
        // The stub's answers are static, so queuing them works only because Program.Main runs in
        // this process with console input and output replaced.
        Unibiller.nextAnswers.Enqueue(Unibiller.Answer.Paid);
        Unibiller.nextAnswers.Enqueue(Unibiller.Answer.Cancelled);
        var output = new StringWriter();
        Console.SetIn(new StringReader("key Space\nLobby BuyProVersion\nLobby BuyProVersion\nkey Space\n"));
        Console.SetOut(output);
        Program.Main(new[] { "WindowsEditor" });
        var screens = output.ToString().Split("==");
        Shows(screens[3], "ProMenu", "PopupText \"Succesfully upgraded to pro version!\"");
        Shows(screens[4], "PopupText \"You cancelled the purchase!\"");
        Assert.Contains("1950080433 has now been purchased 1 times.", screens[2]);
        // After the final Space reset the stub's purchase count is zero again.
        Assert.Equal(0, Unibiller.GetPurchaseCount(new PurchasableItem { Id = "1950080433" }));
    }

    [Fact]
    public void LobbyButtons() {
        var screens = Run("Lobby RestoreTransactions\nLobby Rate\nLobby LoadMainMenu\n");
        Shows(screens[2], "Popup", "PopupText \"Transactions have been restored successfully!\"");
        Shows(screens[4], "level MainMenu", "url https://play.google.com/store/apps/details?id=com.example.spaceLeague");
    }

    [Fact]
    public void StatsShowTheStoredPlayerData() {
        var screens = Run("pref Username Ann\npref GamesLost 5\nStats RefreshUserName\nStats RefreshWonLost\n");
        Shows(screens[4], "NameText \"Ann\"", "LostText \"0\"");
        Shows(screens[5], "WonText \"0\"", "LostText \"5\"");
    }

    [Fact]
    public void BallTakesHitsAndRespawnsOnTheMasterClient() {
        var screens = Run("hit Missile Ball\nhit Ball Opponent\nmove Ball 0 -1 0\nBrowser CreateUnprotectedRoom Arena 4\nBall RequestRigidbodyDataFromMaster\n");
        Shows(screens[3], "ball velocity (0, 50, 0), sound on, last hit by another player");
        Shows(screens[4], "Ball at (0, -1, 0)");
        Shows(screens[5], "Ball at (0, 5, 0)", "ball velocity (0, 0, 0), sound on, last hit by another player");
        // The stub's RPC logs Error: when no [PunRPC] method matches, so this checks that every
        // RPC found its receiver.
        Assert.DoesNotContain("Error:", string.Concat(screens));
    }

    [Fact]
    public void MissileHitPushesTheBallAndIsDestroyed() {
        var screen = Run("hit Missile Ball\n")[2];
        Shows(screen, "ball velocity (0, 50, 0), sound off, last hit by you", "missile explosion on, renderer off, collider off");
        Assert.DoesNotContain("Missile at", screen);
    }

    [Fact]
    public void OwnCopiesSendAndOthersFollow() {
        var screens = Run("sync Ball\nsync Opponent 10 0 0\n\n");
        Assert.Contains("sent (0, 5, 0) (0, 0, 0, 1)", screens[1]);
        Shows(screens[3], "Opponent at (5, 0, 0)");
        // The opponent closes half the remaining gap to the received position each frame: 0, then
        // 5, then 7.5 after the blank-line frame.
        Shows(screens[4], "Opponent at (7.5, 0, 0)");
    }
}
