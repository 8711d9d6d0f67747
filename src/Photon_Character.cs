/*
 * Synchronises a networked character's transform. The owner writes position then rotation into the
 * Photon stream, and remote copies ease toward them each frame. At lerpSpeed 10 and 60 fps, each
 * frame closes about 17% of the gap.
 */
using UnityEngine;

public class Photon_Character : Photon.MonoBehaviour {

	void Start () {
	
	}

    private Vector3 realPosition = Vector3.zero;
    private Quaternion realRotation = Quaternion.identity;
    private float lerpSpeed = 10.0f;

	void Update () {

        if (photonView.isMine) {
            
        } else {
            transform.position = Vector3.Lerp(transform.position, realPosition, lerpSpeed * Time.deltaTime);
            transform.rotation = Quaternion.Lerp(transform.rotation, realRotation, lerpSpeed * Time.deltaTime);
        }
	}

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {

        if (stream.isWriting) {
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
        } else {
            // Reads must follow the write order above.
            realPosition = (Vector3)stream.ReceiveNext();
            realRotation = (Quaternion)stream.ReceiveNext();
        }
    }
}
