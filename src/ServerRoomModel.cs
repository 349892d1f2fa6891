/*
 * Describes game server rooms and keeps the list received as JSON, sorted so that rooms of one
 * city sit together with the fullest first. Lookups scan the sorted list linearly by id or by
 * address, returning the first match or logging an error and returning null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class ServerRoomModel
{
    public string id;
    public string address;
    public int level;
    public int type;
    public int playersCount;
    public string geoCity;
}

[System.Serializable]
public class ServerRoomsModel
{
    public List<ServerRoomModel> rooms = new List<ServerRoomModel>();

    public void SetupRooms(string json)
    {
        rooms.Clear();
        rooms = JsonConvert.DeserializeObject<List<ServerRoomModel>>(json);
        SortRooms();
    }

    void SortRooms()
    {
        // string.Compare orders cities by the current culture, with null before any text. Within a
        // city a higher playersCount sorts first, so ("A",5), ("A",9), ("B",1) become A9, A5, B1.
        rooms.Sort((ServerRoomModel x, ServerRoomModel y) =>
        {
            int res = string.Compare(x.geoCity, y.geoCity);

            if (res == 0)
            {
                if (x.playersCount > y.playersCount)
                    res = -1;
                else if (x.playersCount < y.playersCount)
                    res = 1;
            }

            return res;
        });
    }

    public ServerRoomModel GetRoomById(string roomId)
    {
        // Ids are matched by exact string equality; the first match wins.
        foreach (ServerRoomModel room in rooms)
        {
            if (room.id == roomId)
            {
                return room;
            }
        }
        Debug.LogError("ServerRoomsModel.GetRoomById not found room " + roomId);
        return null;
    }

    public ServerRoomModel GetRoomByHost(string host)
    {
        foreach (ServerRoomModel room in rooms)
        {
            if (room.address == host)
            {
                return room;
            }
        }
        Debug.LogError("ServerRoomsModel.GetRoomByHost not found room host: " + host);
        return null;
    }
}
