/*
 * Networked missile whose owner streams its transform while other clients ease toward it. Any
 * trigger contact plays the explosion, then hides the renderer and disables the collider so later
 * contacts are not handled. When the contact is a Ball and this client owns the missile, it
 * credits its owner as the ball's last hitter and broadcasts the ball's state with an added push.
 * Three seconds after contact, the owner removes the missile from the network.
 */
using UnityEngine;
using System.Collections;

public class Photon_Missile : Photon.MonoBehaviour
{

    public ParticleSystem epxlosionPS;

    public float hitForce = 50.0f;

    private Vector3 realPosition = Vector3.zero;
    private Quaternion realRotation = Quaternion.identity;
    private float lerpSpeed = 10.0f;

    public Renderer rendererToDeactivate;

    [HideInInspector]
    public PhotonView userView;

    void Start()
    {
    }

    void Update()
    {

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
            realPosition = (Vector3)stream.ReceiveNext();
            realRotation = (Quaternion)stream.ReceiveNext();
        }
    }

    void OnTriggerEnter(Collider col) {

        epxlosionPS.Play();

        rendererToDeactivate.enabled = false;
        GetComponent<Collider>().enabled = false;

        if (col.transform.tag == "Ball" && photonView.isMine) {

            Rigidbody colRig = col.GetComponent<Rigidbody>();

            col.GetComponent<Photon_Ball>().lastHitPlayer = photonView.owner;

            // The push is hitForce along the direction from missile to ball. With a ball 2 units
            // straight above and the default 50, velocity gains (0, 50, 0).
            col.GetComponent<PhotonView>().RPC("ReceiveDataRigidbody", PhotonTargets.All, 
                colRig.position,
                colRig.velocity + (((colRig.position - transform.position).normalized * hitForce)), colRig.rotation, photonView.owner);
        }

        StartCoroutine(DestroyObjectInNetwork(gameObject, 3));
    }

    IEnumerator DestroyObjectInNetwork(GameObject go, float waitTime) {
        yield return new WaitForSeconds(waitTime);

        // Only the owner may network-destroy the object, so other clients just wait out the delay.
        if (photonView.isMine) {
            PhotonNetwork.Destroy(go);
        }
    }
}
