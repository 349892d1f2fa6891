/*
 * Equips a hat through api/inventory/equip with itemType hat, and reports success only when the
 * reply's success field is 1.
 */
using System;
using UnityEngine;

public class EquipHatRequest : BaseServerRequest<EquipHatServerRequestArgs>
{
    /// <summary>
    /// Kept from EquipHat so the answer names the hat it was for, on success and failure alike; a
    /// new EquipHat before the answer overwrites it.
    /// </summary>
    private string hat;

    public EquipHatRequest(ServerAPIMng serverApiManager) : base(serverApiManager) 
    {
    }

    public void EquipHat(string hat, Action<EquipHatServerRequestArgs> _callback)
    {
        this.hat = hat;
        WWWForm form = GetBaseForm();
        form.AddField("itemId", hat);
        form.AddField("itemType", "hat");

        SendRequest("api/inventory/equip", form, _callback);
    }

    protected override void ParceServerAnswer(string jsonResponce)
    {
        JSONObject json = new JSONObject(jsonResponce);

        if ((int)json.GetField("success").n != 1)
        {
            CallCallback(new EquipHatServerRequestArgs(false, string.Empty, hat));
            return;
        }
        CallCallback(new EquipHatServerRequestArgs(true, jsonResponce, hat));
    }
}
