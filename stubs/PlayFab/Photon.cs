// Stands in for Photon (PUN's PhotonNetwork and its realtime client): rooms, matchmaking and events between the clients of this process.
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Realtime;
using PlayFab;
using UnityEngine;

public enum DisconnectCause
{
    None,
    ExceptionOnConnect,
    DisconnectByServerTimeout,
    DisconnectByClientLogic
}

/// <summary>
/// PUN's static face. Several clients (one per BackendManager) can live in one process, so it
/// acts on LocalClient, this device's player: the first client to connect, until it is disconnected
/// and another one connects.
/// </summary>
public static class PhotonNetwork
{
    private static string _playerName;

    public static LoadBalancingClient LocalClient;

    public static string playerName
    {
        get { return LocalClient != null ? LocalClient.NickName : _playerName; }
        set
        {
            _playerName = value;
            if (LocalClient != null)
            {
                LocalClient.NickName = value;
            }
        }
    }

    internal static void Reset()
    {
        LocalClient = null;
        _playerName = null;
    }
}

namespace Photon.Realtime
{
    public static class ErrorCode
    {
        public const short GameFull = 32765;
        public const short GameClosed = 32764;
        public const short GameDoesNotExist = 32758;
        public const short JoinFailedWithRejoinerNotFound = 32748;
    }

    public class Player
    {
        public int ActorNumber { get; internal set; }
        public string UserId { get; internal set; }
        public string NickName { get; internal set; }
        /// <summary>Left or lost the connection, keeping the slot for a rejoin.</summary>
        public bool IsInactive { get; internal set; }
        public Dictionary<string, object> CustomProperties { get; internal set; } = new Dictionary<string, object>();
        internal float InactiveSince;
        internal LoadBalancingClient Client;
    }

    public class RoomOptions
    {
        public byte MaxPlayers;
        public bool IsVisible = true;
        /// <summary>Milliseconds (game time) a leaving or dropped player's slot is kept for a rejoin; -1 forever.</summary>
        public int PlayerTtl;
        public Dictionary<string, object> CustomRoomProperties = new Dictionary<string, object>();
    }

    public class Room
    {
        public string Name { get; internal set; }
        public int MaxPlayers { get; internal set; }
        public bool IsOpen { get; internal set; } = true;
        public bool IsVisible { get; internal set; }
        public int MasterClientId { get; internal set; }
        public int PlayerTtl { get; internal set; }
        public Dictionary<string, object> CustomProperties { get; internal set; }
        private readonly SortedDictionary<int, Player> _players = new SortedDictionary<int, Player>();

        /// <summary>Active and inactive players by actor number; an inactive player's slot goes once the room's PlayerTtl has passed.</summary>
        public SortedDictionary<int, Player> Players
        {
            get
            {
                foreach (Player gone in _players.Values.Where(p => p.IsInactive && PlayerTtl > 0 && Time.time - p.InactiveSince > PlayerTtl / 1000f).ToList())
                {
                    _players.Remove(gone.ActorNumber);
                }
                return _players;
            }
        }
        public int PlayerCount => Players.Values.Count(p => !p.IsInactive);

        internal int NextActor = 1;
        internal readonly List<(int actor, byte code, object content)> EventCache = new List<(int, byte, object)>();
    }

    /// <summary>Photon's answer to OpFindFriends.</summary>
    public class PhotonFriendInfo
    {
        public string UserId;
        public bool IsOnline;
        public bool IsInRoom;
    }

    internal static class PhotonServer
    {
        internal static readonly Dictionary<string, Room> Rooms = new Dictionary<string, Room>();
        internal static readonly List<LoadBalancingClient> Connected = new List<LoadBalancingClient>();

        internal static void DropAll()
        {
            foreach (LoadBalancingClient client in Connected.ToList())
            {
                FrameRunner.Post(() =>
                {
                    if (client.IsConnected)
                    {
                        client.Drop(DisconnectCause.DisconnectByServerTimeout);
                    }
                });
            }
        }

        internal static void Reset()
        {
            Rooms.Clear();
            Connected.Clear();
            PhotonNetwork.Reset();
        }
    }

    /// <summary>
    /// One connection to the Photon stand-in. Operations return false when they cannot be sent (not
    /// connected, or in/out of a room as they need); the outcome arrives through the callbacks on a
    /// later frame. Room and player objects are shared by every client in the room.
    /// </summary>
    public class LoadBalancingClient
    {
        private string _nickName;

        public string UserId;
        public string NickName
        {
            get { return _nickName; }
            set { _nickName = value; LocalPlayer.NickName = value; }
        }
        public Player LocalPlayer { get; private set; } = new Player();
        public bool IsConnected { get; private set; }
        public Room CurrentRoom { get; private set; }

        public Action OnConnected;
        public Action<DisconnectCause> OnDisconnected;
        public Action OnJoinedRoom;
        /// <summary>A join or rejoin failed, with an ErrorCode value.</summary>
        public Action<short> OnJoinRoomFailed;
        /// <summary>Sender's actor number, event code, content.</summary>
        public Action<int, byte, object> OnEvent;
        public Action<List<PhotonFriendInfo>> OnFriendListUpdate;

        /// <summary>Connects (becoming PhotonNetwork.LocalClient unless that one is connected), or fails with ExceptionOnConnect while the server refuses.</summary>
        public bool Connect()
        {
            if (IsConnected)
            {
                return false;
            }
            if (PhotonNetwork.LocalClient == null || !PhotonNetwork.LocalClient.IsConnected)
            {
                PhotonNetwork.LocalClient = this;
            }
            FrameRunner.Post(() =>
            {
                if (PlayFabServer.Refuse)
                {
                    Drop(DisconnectCause.ExceptionOnConnect);
                }
                else if (!IsConnected)
                {
                    IsConnected = true;
                    PhotonServer.Connected.Add(this);
                    OnConnected?.Invoke();
                }
            });
            return true;
        }

        /// <summary>In a room, the player becomes inactive when the room keeps slots (PlayerTtl).</summary>
        public void Disconnect()
        {
            FrameRunner.Post(() =>
            {
                if (IsConnected)
                {
                    Drop(DisconnectCause.DisconnectByClientLogic);
                }
            });
        }

        internal void Drop(DisconnectCause cause)
        {
            if (CurrentRoom != null)
            {
                Leave(true);
            }
            IsConnected = false;
            PhotonServer.Connected.Remove(this);
            OnDisconnected?.Invoke(cause);
        }

        private bool Op(bool inRoom, Action work)
        {
            if (!IsConnected || (CurrentRoom != null) != inRoom)
            {
                return false;
            }
            FrameRunner.Post(() =>
            {
                if (IsConnected && (CurrentRoom != null) == inRoom)
                {
                    work();
                }
            });
            return true;
        }

        public bool OpCreateRoom(string roomName, RoomOptions options)
        {
            return Op(false, () => Enter(NewRoom(roomName, options), LocalPlayer));
        }

        /// <summary>
        /// Joins the first open, visible room with a free slot whose properties hold every expected
        /// value, or else creates one (named at random) with the options.
        /// </summary>
        public bool OpJoinRandomOrCreateRoom(Dictionary<string, object> expectedProperties, RoomOptions options)
        {
            return Op(false, () => Enter(PhotonServer.Rooms.Values.FirstOrDefault(r => r.IsOpen && r.IsVisible && !Full(r) &&
                expectedProperties.All(e => r.CustomProperties.TryGetValue(e.Key, out object v) && Equals(v, e.Value)))
                ?? NewRoom(Guid.NewGuid().ToString("N"), options), LocalPlayer));
        }

        private static Room NewRoom(string name, RoomOptions options)
        {
            return PhotonServer.Rooms[name] = new Room
            {
                Name = name,
                MaxPlayers = options.MaxPlayers,
                IsVisible = options.IsVisible,
                PlayerTtl = options.PlayerTtl,
                CustomProperties = new Dictionary<string, object>(options.CustomRoomProperties)
            };
        }

        public bool OpJoinRoom(string roomName)
        {
            return Op(false, () =>
            {
                PhotonServer.Rooms.TryGetValue(roomName, out Room room);
                short failure = room == null ? ErrorCode.GameDoesNotExist : !room.IsOpen ? ErrorCode.GameClosed : Full(room) ? ErrorCode.GameFull : (short)0;
                if (failure != 0)
                {
                    OnJoinRoomFailed?.Invoke(failure);
                }
                else
                {
                    Enter(room, LocalPlayer);
                }
            });
        }

        /// <summary>Takes back this UserId's inactive slot, with its properties; the room may be closed.</summary>
        public bool OpRejoinRoom(string roomName)
        {
            return Op(false, () =>
            {
                if (!PhotonServer.Rooms.TryGetValue(roomName, out Room room))
                {
                    OnJoinRoomFailed?.Invoke(ErrorCode.GameDoesNotExist);
                    return;
                }
                Player slot = room.Players.Values.FirstOrDefault(p => p.IsInactive && p.UserId == UserId);
                if (slot == null)
                {
                    OnJoinRoomFailed?.Invoke(ErrorCode.JoinFailedWithRejoinerNotFound);
                    return;
                }
                slot.NickName = _nickName;
                Enter(room, slot);
            });
        }

        public bool OpLeaveRoom(bool becomeInactive)
        {
            return Op(true, () => Leave(becomeInactive));
        }

        public bool OpSetCustomPropertiesOfRoom(Dictionary<string, object> properties)
        {
            return Op(true, () =>
            {
                foreach (KeyValuePair<string, object> p in properties)
                {
                    CurrentRoom.CustomProperties[p.Key] = p.Value;
                }
            });
        }

        /// <summary>Sets the local player's properties at once; out of a room they go with the next join.</summary>
        public void SetPlayerCustomProperties(Dictionary<string, object> properties)
        {
            foreach (KeyValuePair<string, object> p in properties)
            {
                LocalPlayer.CustomProperties[p.Key] = p.Value;
            }
        }

        /// <summary>Closes (or opens) the room to new joiners and hides it from matchmaking.</summary>
        public bool OpSetRoomOpen(bool open)
        {
            return Op(true, () => CurrentRoom.IsOpen = CurrentRoom.IsVisible = open);
        }

        /// <summary>Sends to every active player in the room, the sender included; cached events also reach later joiners.</summary>
        public bool OpRaiseEvent(byte code, object content, bool addToRoomCache)
        {
            return Op(true, () =>
            {
                int actor = LocalPlayer.ActorNumber;
                if (addToRoomCache)
                {
                    CurrentRoom.EventCache.Add((actor, code, content));
                }
                foreach (Player p in CurrentRoom.Players.Values.Where(p => !p.IsInactive).ToList())
                {
                    p.Client.OnEvent?.Invoke(actor, code, content);
                }
            });
        }

        /// <summary>Which of the users are connected, and which of those are in a room.</summary>
        public bool OpFindFriends(string[] userIds)
        {
            return Op(CurrentRoom != null, () => OnFriendListUpdate?.Invoke(userIds.Select(id =>
            {
                LoadBalancingClient c = PhotonServer.Connected.FirstOrDefault(x => x.UserId == id);
                return new PhotonFriendInfo { UserId = id, IsOnline = c != null, IsInRoom = c?.CurrentRoom != null };
            }).ToList()));
        }

        private static bool Full(Room room)
        {
            return room.MaxPlayers > 0 && room.Players.Count >= room.MaxPlayers;
        }

        private void Enter(Room room, Player player)
        {
            if (!player.IsInactive)
            {
                player.ActorNumber = room.NextActor++;
                player.UserId = UserId;
                player.NickName = _nickName;
                room.Players[player.ActorNumber] = player;
            }
            player.IsInactive = false;
            player.Client = this;
            LocalPlayer = player;
            CurrentRoom = room;
            if (!room.Players.TryGetValue(room.MasterClientId, out Player master) || master.IsInactive)
            {
                room.MasterClientId = player.ActorNumber;
            }
            OnJoinedRoom?.Invoke();
            foreach ((int actor, byte code, object content) in room.EventCache.ToList())
            {
                OnEvent?.Invoke(actor, code, content);
            }
        }

        private void Leave(bool becomeInactive)
        {
            Room room = CurrentRoom;
            Player player = LocalPlayer;
            CurrentRoom = null;
            LocalPlayer = new Player { NickName = _nickName, CustomProperties = new Dictionary<string, object>(player.CustomProperties) };
            player.Client = null;
            player.IsInactive = becomeInactive && room.PlayerTtl != 0;
            player.InactiveSince = Time.time;
            if (!player.IsInactive)
            {
                room.Players.Remove(player.ActorNumber);
            }
            if (room.MasterClientId == player.ActorNumber)
            {
                room.MasterClientId = room.Players.Values.FirstOrDefault(p => !p.IsInactive)?.ActorNumber ?? 0;
            }
            if (room.Players.Count == 0)
            {
                PhotonServer.Rooms.Remove(room.Name);
            }
        }
    }
}
