/*
 * Tells the server that a battle is starting. It sends the mass-boost flags, the avatar and the
 * room, and passes any answer back as success.
 */
using System;
using UnityEngine;

public class StartBattleRequest : BaseServerRequest<ServerRequestArgs> {
    public StartBattleRequest(ServerAPIMng serverApiManager) : base(serverApiManager) {
    }

    public void SendStartBattle(bool mass200, bool mass400, int avatarId, string roomId, System.Action<ServerRequestArgs> _callback) {
        Debug.Log("ServerSync.StartGame.SendStartGame2");

        // The room found here supplies the roomType field, so roomId has to name a room already in
        // serverRoomsModel.
        ServerRoomModel room = Singleton<PlayerModelManager>.Instance.serverRoomsModel.GetRoomById(roomId);
        WWWForm form = GetBaseForm();
        // The boolean flags travel as 1 or 0.
        form.AddField("big", mass200 ? 1 : 0);
        form.AddField("veryBig", mass400 ? 1 : 0);
        form.AddField("avatar", avatarId);
        form.AddField("roomId", roomId);
        form.AddField("roomType", room.type.ToString());
        SendRequest("/api/start", form, _callback);
    }

    protected override void ParceServerAnswer(string jsonResponce) {
        CallCallback(new ServerRequestArgs(true, jsonResponce));
    }
}
