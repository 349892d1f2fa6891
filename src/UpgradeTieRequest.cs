/*
 * Upgrades a tie on the server and, on success, reloads the player from the answer and marks that
 * tie as worn. The answer is read twice. JsonUtility fills the private UpgradeTieServerResponce to
 * get success and tieId, then JSONObject gives the full tree to ParsePlayerData.
 */
using UnityEngine;

public class UpgradeTieRequest : BaseServerRequest<UpgradeTieServerRequestArgs>
{
    public UpgradeTieRequest(ServerAPIMng serverApiManager) : base(serverApiManager) {}

    public void UpgradeTie(string _tieDefId, System.Action<UpgradeTieServerRequestArgs> _callback) {
        Debug.Log("Send UpgradeTieRequest: " + _tieDefId);

        WWWForm form = GetBaseForm();
        form.AddField("tieId", _tieDefId);
        SendRequest("/ties/upgrade", form, _callback);
    }

    protected override void ParceServerAnswer(string jsonResponce) {
        Debug.Log("UpgradeTieRequest: " + jsonResponce);
        var responce = JsonUtility.FromJson<UpgradeTieServerResponce>(jsonResponce);
        // A failure sends an empty jsonAnswer but still passes the tieId read from the answer.
        if (!responce.success)
        {
            CallCallback(new UpgradeTieServerRequestArgs(false, string.Empty, responce.tieId));
            return;
        }

        JSONObject jsonData = new JSONObject(jsonResponce);
        serverApiManager.ParsePlayerData(jsonData);
        // This runs after the player data is parsed, so the tie is marked as worn on the refreshed
        // model.
        Singleton<PlayerModelManager>.Instance.tiesModel.UserWearedTie(responce.tieId);
        CallCallback(new UpgradeTieServerRequestArgs(true, jsonResponce, responce.tieId));
    }

    /// <summary>
    /// The field names must match the keys of the answer for JsonUtility to fill them. A missing
    /// success key leaves the field false, which counts as failure.
    /// </summary>
    private class UpgradeTieServerResponce
    {
        public TieDefinition tie;
        public string tieId;
        public bool success;
    }
}
