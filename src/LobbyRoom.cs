/*
 * One row of the server list, bound to a room by name. Refresh looks that name up in Photon's
 * current room list and shows the room's name, players over capacity and closed state. It also
 * clears the selection highlight, which SelectRoom toggles.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyRoom : MonoBehaviour {

    public Image selectedImage;

    public Toggle protectedToggle;

    public Text serverName;
    public Text serverPlayers;

    string roomName;

    RoomInfo myRoom;

    public void InitializeRoom(string name, int maxPlayers, int currentPlayers, bool isPasswordProtected) {
        roomName = name;

        Refresh();
    }

    public void Refresh() {

        if (roomName != null) {
            RoomInfo[] rooms = PhotonNetwork.GetRoomList();

            foreach (RoomInfo r in rooms) {
                // When several rooms share the name, the last match in the list wins.
                if (r.name == roomName) {
                    myRoom = r;
                }
            }

            serverName.text = myRoom.name;
            serverPlayers.text = myRoom.playerCount.ToString() + "/" + myRoom.maxPlayers.ToString();
            // The toggle is on for closed rooms, the kind Photon_Lobby creates for password rooms.
            protectedToggle.isOn = !myRoom.open;

            selectedImage.enabled = false;
        }
    }

    public void SelectRoom(bool select) {
        selectedImage.enabled = select;
    }
}
