// Stand-in for the networking plugin (the PhotonNetwork API): the enums PhotonTargets, PeerState,
// DisconnectCause and ServerConnection.

// Who an RPC reaches. In this one-process stand-in the local client is the only one in the room.
public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered,
	AllViaServer,
	AllBufferedViaServer
}

// The client's connection state, as PhotonNetwork.connectionStateDetailed reports it.
public enum PeerState
{
	PeerCreated,
	ConnectingToMasterserver,
	Authenticated,
	ConnectedToMaster,
	JoinedLobby,
	Joining,
	Joined,
	Leaving,
	Disconnecting,
	Disconnected
}

// Why a connection ended (OnConnectionFail, OnFailedToConnectToPhoton).
public enum DisconnectCause
{
	ExceptionOnConnect,
	Exception,
	DisconnectByServerTimeout,
	DisconnectByClientTimeout,
	DisconnectByServerLogic,
	DisconnectByServerUserLimit,
	InvalidAuthentication,
	MaxCcuReached
}

// The kind of server the client is on (PhotonNetwork.Server).
public enum ServerConnection
{
	MasterServer,
	GameServer
}
