// Plain stand-ins for Photon PUN's base classes: a MonoBehaviour, and one with the PUN callbacks that the game
// overrides (PhotonNetwork sends them by name to every MonoBehaviour).
namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
	}

	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnConnectedToMaster() { }

		public virtual void OnJoinedRoom() { }

		public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }

		public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }

		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }

		public virtual void OnDisconnectedFromPhoton() { }

		public virtual void OnConnectionFail(DisconnectCause cause) { }

		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
	}
}
