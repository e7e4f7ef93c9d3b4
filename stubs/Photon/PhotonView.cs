// Plain stand-in for Photon PUN's PhotonView: an RPC goes to the other players of the room, and in this stand-in
// no other player ever joins, so it reaches nobody.

public class PhotonView : Photon.MonoBehaviour
{
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
	}
}
