/*
 * Keeps the last awakened controller in a static field; SpawnBall sends the ball an RPC with the
 * spawn position, a zero vector, identity rotation and null.
 */
using UnityEngine;

public class Photon_Multiplayer_Controller : MonoBehaviour {

    public static Photon_Multiplayer_Controller instance;

    public Transform ballSpawnPoint;
    public Photon_Ball ball;

    void Awake() {
        instance = this;
    }

    public void SpawnBall() {
        ball.photonView.RPC("ReceiveDataRigidbody", PhotonTargets.All, ballSpawnPoint.position, Vector3.zero, Quaternion.identity, null);
    }
}
