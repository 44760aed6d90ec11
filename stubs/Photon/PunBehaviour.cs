// Stand-in for Photon PUN (Photon.PunBehaviour): a MonoBehaviour with its PhotonView and empty, overridable callbacks.
using ExitGames.Client.Photon;

namespace Photon
{
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Looks the view up on every read, where PUN caches it after the first find.
        /// </summary>
        public PhotonView photonView => GetComponent<PhotonView>();

        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnLeftRoom() { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnReceivedRoomListUpdate() { }
    }
}
