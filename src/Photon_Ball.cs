/*
 * Networked ball. The owner streams position and rotation, and other clients ease toward the last
 * received values each frame. When a client's ball touches a Player-tagged object, it plays a
 * sound and broadcasts the full rigidbody state with the hit object's owner. Every client applies
 * that state and records the owner as lastHitPlayer. The master client respawns the ball through
 * the multiplayer controller once it falls below y = 0.
 */
using UnityEngine;

public class Photon_Ball : Photon.MonoBehaviour {

    Rigidbody myRig;

    public AudioSource audioSource;

    public Transform epxlosionPrefab;

    public PhotonPlayer lastHitPlayer;
    
	void Start () {
        myRig = GetComponent<Rigidbody>();
	}

    private Vector3 realPosition = Vector3.zero;
    private Vector3 velocity = Vector3.zero;
    private Vector3 angularVelocity = Vector3.zero;
    private Quaternion realRotation = Quaternion.identity;
    private float lerpSpeed = 8.0f;

    void Update() {

        if (PhotonNetwork.isMasterClient) {
            if (myRig.transform.position.y < 0) {
                Photon_Multiplayer_Controller.instance.SpawnBall();
            }
        }

        if (photonView.isMine) {
        } else {
            // The lerp factor is lerpSpeed times frame time, e.g. 8 × 0.016 ≈ 0.13, so each frame
            // closes about 13% of the remaining gap.
            myRig.position = Vector3.Lerp(myRig.position, realPosition, lerpSpeed * Time.deltaTime);
            myRig.rotation = Quaternion.Lerp(myRig.rotation, realRotation, lerpSpeed * Time.deltaTime);
        }
    }

    public void OnCollisionEnter(Collision col) {
        if (col.transform.tag == "Player") {

            audioSource.Play();

            photonView.RPC("ReceiveDataRigidbody", PhotonTargets.All, myRig.position, myRig.velocity, myRig.rotation, col.transform.GetComponent<PhotonView>().owner);

            Debug.Log("Hit: " + col.transform.name);
        }
    }

    /// <summary>
    /// Broadcasts the current state with no hitter, so receivers resync the rigidbody but keep
    /// their existing lastHitPlayer.
    /// </summary>
    [PunRPC]
    public void RequestRigidbodyDataFromMaster() {
        //Send data to player
        photonView.RPC("ReceiveDataRigidbody", PhotonTargets.All, myRig.position, myRig.velocity, myRig.rotation, null);

    }

    [PunRPC]
    public void ReceiveDataRigidbody(Vector3 currentPos, Vector3 velocity, Quaternion rotation, PhotonPlayer pp) {

        //Set last hit player
        if (pp != null) {
            lastHitPlayer = pp; 
        }

        if (myRig) {
            myRig.position = currentPos;
            myRig.velocity = velocity;
            myRig.rotation = rotation;
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {

        if (myRig) {
            if (stream.isWriting) {
                stream.SendNext(myRig.position);
                stream.SendNext(myRig.rotation);
            } else {
                // Values must be read in the same order they were sent: position, then rotation.
                realPosition = (Vector3)stream.ReceiveNext();
                realRotation = (Quaternion)stream.ReceiveNext();
            }
        }
    }
}
