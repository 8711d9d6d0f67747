/*
 * Builds and drives the room browser. On a room list update with no rows shown, GetServers
 * replaces all rows with one LobbyRoom per room and wires each row's button to SelectLobbyRoom.
 * Clicking a row highlights it, and clicking the already selected row joins it through JoinRoom.
 * JoinRoom rechecks the live list for space before showing the loading screen. The create methods
 * make open or closed rooms, and a closed room stores its password as a custom room property.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Photon_Lobby : Photon.PunBehaviour {

    public RectTransform scrollRect;

    public Text gameVersionText;

    public GameObject noServerFoundObject;
    public GameObject loadingServersObject;

    public LobbyRoom roomObjectPrefab;
    public RectTransform roomObjectParent;

    LobbyRoom selectedLobbyRoom;

    List<LobbyRoom> lobbyRooms = new List<LobbyRoom>();

    public CreateRoom createRoom;

    void Start() {
        loadingServersObject.SetActive(false);
        noServerFoundObject.SetActive(false);
    }

	public override void OnConnectedToPhoton() {
    }

    public override void OnReceivedRoomListUpdate() {

        // Rows are rebuilt here only while none exist, so once some are shown, later updates leave
        // them until GetServers is called directly.
        if (lobbyRooms.Count <= 0) {
            GetServers();
        }
    }

    public void SelectLobbyRoom(LobbyRoom myRoom) {

        // Clicking a different row first removes the old row's highlight before the new one is
        // marked.
        if (selectedLobbyRoom) {
            if (selectedLobbyRoom == myRoom) {
                JoinRoom();
            } else {
                selectedLobbyRoom.SelectRoom(false);
            }
        }

        selectedLobbyRoom = myRoom;
        selectedLobbyRoom.SelectRoom(true);
    }

    public void JoinRoom() {

        if (selectedLobbyRoom) {
            RoomInfo[] rooms = PhotonNetwork.GetRoomList();
            RoomInfo myRoom = null;

            foreach(RoomInfo r in rooms) {
                // Matching uses the row's displayed name, which Refresh copied from the room's
                // name.
                if (r.name == selectedLobbyRoom.serverName.text) {
                    myRoom = r;
                    break;
                }
            }

            // A room that has left the list and a room at capacity both end in the same
            // full-server message.
            if (myRoom != null && myRoom.playerCount < myRoom.maxPlayers) {
                createRoom.ToggleLoadingScreen(true);
                PhotonNetwork.JoinRoom(selectedLobbyRoom.serverName.text);
            } else {
                ErrorPopup.Show("Server is full, please select another one, or create a new one.");
            }
        } else {
            ErrorPopup.Show("No room selected, please select one from the list or create a new one.");
        }
    }

    public void CreateUnprotectedRoom(string roomName, int maxPlayers) {
        // The byte cast keeps only the low 8 bits, so 300 players becomes 44.
        RoomOptions roomOptions = new RoomOptions() { maxPlayers = (byte)maxPlayers };
        PhotonNetwork.CreateRoom(roomName, roomOptions, null);

    }

    public void CreateProtectedRoom(string roomName, string password, int players) {
        RoomOptions roomOptions = new RoomOptions() { maxPlayers = (byte)players, isOpen = false };
        roomOptions.customRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "password", password } };
        PhotonNetwork.CreateRoom(roomName, roomOptions, null);
    }

    public void GetServers() {

        loadingServersObject.SetActive(true);

        RoomInfo[] rooms = PhotonNetwork.GetRoomList();
        Debug.Log("Found: " + rooms.Length + " servers!");

        if (lobbyRooms.Count > 0) {
            
            foreach(LobbyRoom r in lobbyRooms) {
                if (r) {
                    Destroy(r.gameObject);
                }
            }

            lobbyRooms.Clear();
            loadingServersObject.SetActive(false);
        }

        if (rooms.Length > 0) {
            noServerFoundObject.SetActive(false);

            loadingServersObject.SetActive(true);

            // Each row is 80 units tall, so 5 rooms give a height of 400, and the panel's y is
            // then set to minus half of that, -200.
            roomObjectParent.sizeDelta = new Vector2(roomObjectParent.sizeDelta.x, rooms.Length * 80);

            Vector3 newPosition = roomObjectParent.position;
            newPosition.y = roomObjectParent.sizeDelta.y / 2;

            if (newPosition.y > 0) {
                newPosition.y = -newPosition.y;
            }
            
            roomObjectParent.position = newPosition;

            foreach (RoomInfo r in rooms) {

                //Instantiate object

                lobbyRooms.Add(Instantiate(roomObjectPrefab, Vector3.zero, Quaternion.identity) as LobbyRoom);
                LobbyRoom currentRoom = lobbyRooms[lobbyRooms.Count - 1];

                currentRoom.transform.parent = roomObjectParent;
                currentRoom.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                // The first row sits 40 units below the top and each next row 80 further, so the
                // third row is at y = -200.
                currentRoom.transform.localPosition = Vector3.zero + new Vector3(0, -40 - (lobbyRooms.Count - 1) * 80);
                currentRoom.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 1f);
                currentRoom.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 1f);
                // currentRoom is declared inside the loop, so each listener captures its own row.
                currentRoom.GetComponent<Button>().onClick.AddListener(() => { SelectLobbyRoom(currentRoom); });

                currentRoom.InitializeRoom(r.name, r.maxPlayers, r.playerCount, r.open);
            }

            loadingServersObject.SetActive(false);
        } else {
            loadingServersObject.SetActive(false);
            noServerFoundObject.SetActive(true);
        }
    }
}
