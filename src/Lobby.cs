/*
 * Drives the lobby screen. It connects to Photon, or skips the network in offline mode, and keeps
 * the loading holder up until the lobby is joined. It then shows the lobby and picks the free or
 * pro menu from a PlayerPrefs flag. A failed random join falls back to creating a room, and
 * entering any room loads the multiplayer game scene. Purchase results arrive through
 * billing-library events subscribed in Start, and a completed purchase of the pro item sets the
 * flag and refreshes the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class Lobby : Photon.PunBehaviour {
    
    public GameObject holderLobby;
    public GameObject holderLoading;

    public GameObject freeHolder;
    public GameObject proHolder;

    public Text buyButtonText;

    public Button retryButton;

    public Text connectionText;

    public string infoBottomTextMessage;
    public Text infoBottomText;

    void Start() {
        
        SetProVersion(true);

        // Purchase outcomes come back through these static events rather than from BuyProVersion
        // or RestoreTransactions, so the handlers below run whenever the billing library reports.
        Unibiller.onPurchaseCompleteEvent += onPurchased;
        Unibiller.onPurchaseCancelled += onCancelled;
        Unibiller.onPurchaseFailed += onFailed;
        Unibiller.onTransactionsRestored += onTransactionsRestored;

        infoBottomText.text = infoBottomTextMessage;

        // An existing connection is dropped instead of reused. OnDisconnectedFromPhoton then calls
        // Connect, so both branches end in a fresh connection attempt.
        if (PhotonNetwork.connected) {
            PhotonNetwork.Disconnect();
        } else {
            Connect();
        }
        retryButton.gameObject.SetActive(false);
    }

    public override void OnDisconnectedFromPhoton() {
        Connect();
    }

	void Update () {
        // Editor-only debug shortcut. Releasing Space clears stored transactions and the pro flag,
        // then re-runs EnableMainMenu so the free layout shows.
        if (Application.platform == RuntimePlatform.WindowsEditor) {
            if (Input.GetKeyUp(KeyCode.Space)) {
                Debug.Log("Reseting transactions!");
                Unibiller.clearTransactions();
                SetProVersion(false);
                EnableMainMenu();
            }
        }
	}

    public void Rate() {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.spaceLeague");
    }

    public void LoadMainMenu() {
        Application.LoadLevel("MainMenu");
    }

    public void JoinRandomRoom() {
        PhotonNetwork.JoinRandomRoom();
    }

    public override void OnCustomAuthenticationFailed(string debugMessage) {
        Debug.Log("faield to connect");
        connectionText.text = "Failed to connect to server, try again later.";
        retryButton.gameObject.SetActive(true);
    }

    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg) {
        Debug.Log("Failed to join Random room!");
        // No open room was available, so this creates an unnamed room for up to 4 players in the
        // default lobby, and the server assigns the name. On success OnJoinedRoom runs, just as
        // after a normal join.
        RoomOptions roomOptions = new RoomOptions() { maxPlayers = 4, isVisible = true };
        PhotonNetwork.CreateRoom(null, roomOptions, TypedLobby.Default);
    }

    public override void OnFailedToConnectToPhoton(DisconnectCause cause) {
        Debug.Log("failed to connect");
        connectionText.text = "Failed to connect to server, try again later.";
        retryButton.gameObject.SetActive(true);
    }

    public void Connect() {
        
        // Offline mode produces no server callbacks, so the loading holder is hidden and the menu
        // shown here instead of waiting for OnJoinedLobby.
        if (PhotonNetwork.PhotonServerSettings.HostType == ServerSettings.HostingOption.OfflineMode) {
            Debug.Log("Photon in offline mode");
            holderLoading.SetActive(false);
            EnableMainMenu();
            holderLobby.SetActive(true);
        } else {
            Debug.Log("Connecting");
            retryButton.gameObject.SetActive(false);
            connectionText.text = "Connecting to server...";
            PhotonNetwork.ConnectUsingSettings("Alpha_V1");
        }
    }

    public override void OnConnectedToPhoton() {
        holderLobby.SetActive(true);
        // Custom properties left on the local player are cleared before joining the lobby.
        // OnJoinedLobby then finishes the switch from loading to menu.
        PhotonNetwork.player.customProperties.Clear();
        PhotonNetwork.JoinLobby();
    }

    public override void OnJoinedLobby() {
        Debug.Log("Joined room");
        holderLoading.SetActive(false);
        EnableMainMenu();
    }

    public override void OnJoinedRoom() {
        LoadLevel.Instance.Load("MP_Game");
    }

    private bool HasProversion() {
        // Any stored value other than 1 counts as free, including the default 0 when the key was
        // never written.
        if (PlayerPrefs.GetInt("HasProVersion") == 1) {
            return true;
        }
        return false;
    }

    private void SetProVersion(bool enabled) {
        if (enabled) {
            PlayerPrefs.SetInt("HasProVersion", 1);
        } else {
            PlayerPrefs.SetInt("HasProVersion", 0);
        }
    }

    public void EnableMainMenu() {

        if (HasProversion()) {
            freeHolder.SetActive(false);
            proHolder.SetActive(true);
        } else {
            freeHolder.SetActive(true);
            proHolder.SetActive(false);
        }
    }

    public void BuyProVersion() {
        Unibiller.initiatePurchase("1950080433");
        Debug.Log("Buying pro version!");
    }

    public void RestoreTransactions() {
        Unibiller.restoreTransactions();
    }

    void onTransactionsRestored (bool success) {
        Debug.Log("Transactions restored.");
        ErrorPopup.Show("Transactions have been restored successfully!");
    }

    void onPurchased (PurchaseEvent e) {

        Debug.Log("Purchase OK: " + e.PurchasedItem.Id);
        Debug.Log("Receipt: " + e.Receipt);
        Debug.Log(string.Format("{0} has now been purchased {1} times.", e.PurchasedItem.name, Unibiller.GetPurchaseCount(e.PurchasedItem)));

        // Only this item id unlocks the pro version. Other purchased items are only logged.
        if (e.PurchasedItem.Id == "1950080433") {
            SetProVersion(true);
            ErrorPopup.Show("Succesfully upgraded to pro version!");
            EnableMainMenu();
        }
    }

    void onCancelled (PurchasableItem item) {
        Debug.Log("Purchase cancelled: " + item.Id);
        ErrorPopup.Show("You cancelled the purchase!");
    }

    void onFailed (PurchasableItem item) {
        Debug.Log("Purchase failed: " + item.Id);
        ErrorPopup.Show("Woops! Something went wrong while purchasing this item. Please try again later!");
    }
}
