// The engine's part: builds the objects the game's scenes hold, runs frames, carries out typed actions and prints the screen.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
    /// <summary>
    /// Kept so Frame can report ball and missile state after each frame; Main sets both before the
    /// first Frame.
    /// </summary>
    static Photon_Ball ball;
    static Photon_Missile missile;

    static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    static GameObject Hidden(string name) {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Builds a networked object at (0, y, 0) with a PhotonView, a tag, a Collider and then T; the
    /// view's owner defaults to the local player.
    /// </summary>
    static T Networked<T>(string name, string tag, float y) where T : Component {
        var go = Add<PhotonView>(name).gameObject;
        go.tag = tag;
        go.transform.position = new Vector3(0, y);
        go.AddComponent<Collider>();
        return go.AddComponent<T>();
    }

    public static void Main(string[] args) {
        // Each argument names either a RuntimePlatform or a ServerSettings.HostingOption, such as
        // WindowsEditor or OfflineMode; any other word makes Enum.Parse throw before the scene is
        // built.
        foreach (var arg in args) {
            if (Enum.TryParse(arg, out RuntimePlatform platform)) {
                Application.platform = platform;
            } else {
                PhotonNetwork.PhotonServerSettings.HostType = Enum.Parse<ServerSettings.HostingOption>(arg);
            }
        }

        var lobby = Add<Lobby>("Lobby");
        lobby.holderLobby = Hidden("LobbyHolder");
        lobby.holderLoading = new GameObject("LoadingHolder");
        lobby.freeHolder = Hidden("FreeMenu");
        lobby.proHolder = Hidden("ProMenu");
        lobby.retryButton = Add<Button>("RetryButton");
        lobby.connectionText = Add<Text>("ConnectionText");
        lobby.infoBottomText = Add<Text>("InfoBottomText");
        lobby.infoBottomTextMessage = "Alpha build";

        var browser = Add<Photon_Lobby>("Browser");
        browser.noServerFoundObject = new GameObject("NoServerFound");
        browser.loadingServersObject = new GameObject("LoadingServers");
        browser.roomObjectParent = (RectTransform)new GameObject("RoomList", typeof(RectTransform)).transform;
        browser.createRoom = Add<CreateRoom>("CreateRoom");
        browser.createRoom.loadingScreen = Hidden("RoomLoadingScreen");
        var entry = new GameObject("RoomEntry", typeof(RectTransform));
        // Taking the entry out of GameObject.all keeps it out of Send, Find and the printed
        // screen, so it serves only as a template; Object.Instantiate adds each copy back to the
        // list.
        GameObject.all.Remove(entry);
        var room = browser.roomObjectPrefab = entry.AddComponent<LobbyRoom>();
        room.serverName = entry.AddComponent<Text>();
        room.serverPlayers = entry.AddComponent<Text>();
        room.protectedToggle = entry.AddComponent<Toggle>();
        room.selectedImage = entry.AddComponent<Image>();
        entry.AddComponent<Button>();

        var popup = Add<ErrorPopup>("ErrorPopup");
        popup.popup = Hidden("Popup");
        popup.messageText = Add<Text>("PopupText");
        Add<LoadLevel>("LoadLevel");

        var stats = Add<PlayerStatsController>("Stats");
        stats.nameText = Add<Text>("NameText");
        stats.wonText = Add<Text>("WonText");
        stats.lostText = Add<Text>("LostText");

        var controller = Add<Photon_Multiplayer_Controller>("MultiplayerController");
        controller.ballSpawnPoint = new GameObject("BallSpawn").transform;
        controller.ballSpawnPoint.position = new Vector3(0, 5);
        controller.ball = ball = Networked<Photon_Ball>("Ball", "Ball", 5);
        ball.gameObject.AddComponent<Rigidbody>();
        ball.audioSource = ball.gameObject.AddComponent<AudioSource>();
        Networked<Photon_Character>("Player", "Player", 0);
        // A fresh PhotonPlayer as owner makes this view's isMine false, so the opponent acts as
        // another player's copy while Player stays local.
        Networked<Photon_Character>("Opponent", "Player", 0).photonView.owner = new PhotonPlayer();
        missile = Networked<Photon_Missile>("Missile", "Untagged", 1);
        missile.epxlosionPS = missile.gameObject.AddComponent<ParticleSystem>();
        missile.rendererToDeactivate = missile.gameObject.AddComponent<Renderer>();

        // Every object gets Awake before any Start, and one frame runs so the first screen shows
        // the state before any input.
        Send("Awake");
        Send("Start");
        Frame();
        // Each input line is one action followed by one frame; a blank line performs no action but
        // still advances a frame.
        for (string line; (line = Console.ReadLine()) != null; Frame()) {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0) {
                Act(words);
            }
        }
    }

    /// <summary>
    /// Returns the first object with that name, or null, in which case the action throws a
    /// NullReferenceException.
    /// </summary>
    static GameObject Find(string name) => GameObject.all.Find(g => g.name == name);

    static Vector3 Position(string[] words) => new Vector3(float.Parse(words[2]), float.Parse(words[3]), float.Parse(words[4]));

    /// <summary>
    /// Sends to a snapshot, so handlers that create or destroy objects do not disturb the loop; the
    /// implicit bool skips destroyed objects.
    /// </summary>
    static void Send(string message) {
        foreach (var go in GameObject.all.ToArray().Where(g => g)) {
            go.SendMessage(message);
        }
    }

    static void Act(string[] words) {
        switch (words[0]) {
            case "click":
                // Presses the button of the first room entry whose name text equals the word;
                // First throws when none matches.
                GameObject.all.Select(g => g.GetComponent<LobbyRoom>()).First(r => r && r.serverName.text == words[1]).GetComponent<Button>().onClick.Invoke();
                break;
            case "room":
                // A fifth word of any kind marks the room closed, as in room Vault 1 3 closed.
                PhotonNetwork.AddRoom(new RoomInfo { name = words[1], playerCount = int.Parse(words[2]), maxPlayers = int.Parse(words[3]), open = words.Length < 5 });
                break;
            case "pref":
                // A value that parses as an integer goes to SetInt, anything else to SetString, so
                // pref GamesLost 5 stores the number 5.
                if (int.TryParse(words[2], out var number)) {
                    PlayerPrefs.SetInt(words[1], number);
                } else {
                    PlayerPrefs.SetString(words[1], words[2]);
                }
                break;
            case "key":
                // The key counts as released only during the next frame's Update, because Frame
                // clears it afterwards.
                Input.released = Enum.Parse<KeyCode>(words[1]);
                break;
            case "hit":
                // Delivers both a collision and a trigger message carrying the second object; only
                // whichever handler the first object has runs.
                var other = Find(words[2]);
                Find(words[1]).SendMessage("OnCollisionEnter", new Collision { transform = other.transform });
                Find(words[1]).SendMessage("OnTriggerEnter", other.GetComponent<Collider>());
                break;
            case "move":
                Find(words[1]).transform.position = Position(words);
                break;
            case "sync":
                // Without coordinates the stream is writing: the object fills it and the values
                // are printed. With three coordinates, as in sync Opponent 10 0 0, it is read,
                // preloaded with that position and identity rotation.
                var stream = new PhotonStream { isWriting = words.Length < 5 };
                if (!stream.isWriting) {
                    stream.SendNext(Position(words));
                    stream.SendNext(Quaternion.identity);
                }
                Find(words[1]).SendMessage("OnPhotonSerializeView", stream, new PhotonMessageInfo());
                if (stream.isWriting) {
                    Console.WriteLine("sent " + string.Join(" ", stream.data));
                }
                break;
            default:
                // Otherwise the line is object, method, arguments, with integer words passed as
                // int: Browser CreateUnprotectedRoom Arena 6 passes ("Arena", 6), and the count
                // must match the method's parameters.
                Find(words[0]).SendMessage(words[1], words.Skip(2).Select(w => int.TryParse(w, out var n) ? n : (object)w).ToArray());
                break;
        }
    }

    static string Show(Component c) => c switch {
        Text t => " \"" + t.text + "\"",
        Toggle t => t.isOn ? " protected" : " open",
        Image i => i.enabled ? " selected" : "",
        PhotonView v => " at " + v.transform.position,
        _ => ""
    };

    static string On(bool on) => on ? "on" : "off";

    /// <summary>
    /// The == line separates frames for anyone splitting the output; the object list and summary
    /// lines follow it.
    /// </summary>
    static void Frame() {
        Send("Update");
        Input.released = null;
        Console.WriteLine("==");
        foreach (var go in GameObject.all) {
            Console.WriteLine(go.name + (go.activeSelf ? "" : " (hidden)") + string.Concat(go.components.Select(Show)));
        }
        var hitter = ball.lastHitPlayer;
        Console.WriteLine("ball velocity " + ball.GetComponent<Rigidbody>().velocity + ", sound " + On(ball.audioSource.isPlaying) + ", last hit by " + (hitter == null ? "nobody" : hitter == PhotonNetwork.player ? "you" : "another player"));
        Console.WriteLine("missile explosion " + On(missile.epxlosionPS.isPlaying) + ", renderer " + On(missile.rendererToDeactivate.enabled) + ", collider " + On(missile.GetComponent<Collider>().enabled));
        var r = PhotonNetwork.room;
        // Custom properties print as [key, value] pairs in braces, so a password property whose
        // value is key shows as {[password, key]}.
        Console.WriteLine("level " + Application.loadedLevelName + "\nurl " + Application.openedURL + "\nroom " + (r == null ? "none" : r.name + " " + r.playerCount + "/" + r.maxPlayers + (r.open ? "" : " closed") + " {" + string.Join(",", r.customProperties) + "}"));
    }
}
