/*
 * Sets its object's name from photonView.name in Awake; Start, Update and OnPhotonSerializeView
 * are empty.
 */
using Photon.Pun;
using UnityEngine;
using LitJson;

public class RacingPlayerCarManager : MonoBehaviourPun,IPunObservable {
    private void Awake()
    {
        transform.name = photonView.name;
    }
    private void Start()
    {
    }
    private void Update()
    {
    }
    #region IPunObservable implementation
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
    }

    #endregion
}
