/*
 * Fetches the player's inventory and writes it into the shared state of the BonusConfigMng
 * singleton. LoadGameConfig sends the base form to api/inventory, or skips sending when no server
 * user id is set. ParceServerAnswer walks the items array in two parts. Item definitions (bullet
 * animations and bonus configs) are built only while BonusConfigMng.BonusConfigSetted is false,
 * but owned amounts are refreshed on every load. It then rebuilds the slot list from pockets and
 * calls OnSlotsUpdated before it reports success.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoadUserInventoryRequest : BaseServerRequest<ServerRequestArgs>
{
    public LoadUserInventoryRequest(ServerAPIMng manager)
        : base(manager)
    {

    }

    public void LoadGameConfig(System.Action<ServerRequestArgs> _callback)
    {
        // With an empty serverUserId nothing is sent. A non-null callback still gets one default
        // result, with isSuccess false and an empty jsonAnswer.
        if (Singleton<AppConfigManager>.Instance.serverUserId.Length == 0)
        {
            if (_callback != null)
            {
                _callback(new ServerRequestArgs());
            }

            return;
        }

        SendRequest("api/inventory", GetBaseForm(), _callback);
    }

    /// <summary>
    /// Any exception is logged and the callback gets a default failed result.
    /// </summary>
    protected override void ParceServerAnswer(string jsonResponce)
    {
        try
        {
            Debug.Log("### api/inventory: " + jsonResponce);
            JSONObject responce = new JSONObject(jsonResponce);
            JSONObject jItems = responce.GetField("items");
            // Each item's numeric id keys both BulletAnimations and BonusAmounts. It is read as a
            // floating-point number and cast to long.
            foreach (JSONObject jItem in jItems.list)
            {
                var type = (long)jItem.GetField("id").n;
                // Definitions are parsed only until a load has produced at least one config. Once
                // BonusConfigSetted is true, later loads skip straight to amounts, so titles,
                // prices and animations stay as they were first loaded.
                if (!BonusConfigMng.BonusConfigSetted)
                {
                    // An item with bullet equal to 1 also defines an animation. Its sprites list
                    // gives the frame urls in order, and only the first entry of timings is used.
                    if (jItem.HasField("bullet") && (int)jItem.GetField("bullet").n == 1)
                    {
                        List<string> frames = new List<string>();
                        foreach (var jSpriteItem in jItem.GetField("sprites").list)
                        {
                            frames.Add(Utils.DecodeUTF(jSpriteItem.str));
                        }
                        var timing = jItem.GetField("timings").list[0].n;

                        var bulletAnimation = new BonusConfigMng.BulletAnimation();
                        bulletAnimation.id = type;
                        bulletAnimation.spritesUrl = frames;
                        bulletAnimation.timing = timing;
                        bulletAnimation.Initialize();
                        // Overwriting an existing key, instead of calling Add, keeps a repeated id
                        // from throwing on the dictionary.
                        if (Singleton<BonusConfigMng>.Instance.BulletAnimations.ContainsKey(type))
                        {
                            Singleton<BonusConfigMng>.Instance.BulletAnimations[type] = bulletAnimation;
                        }
                        else
                        {
                            Singleton<BonusConfigMng>.Instance.BulletAnimations.Add(type, bulletAnimation);
                        }
                    }

                    string mask = string.Empty;
                    string overlay = string.Empty;
                    string title = Utils.DecodeUTF(jItem.GetField("title").str);
                    string shortDesc = jItem.HasField("short") ? Utils.DecodeUTF(jItem.GetField("short").str) : string.Empty;
                    string fullDesc =  jItem.HasField("lead") ? Utils.DecodeUTF(jItem.GetField("lead").str) : string.Empty;
                    string image = Utils.DecodeUTF(jItem.GetField("i").str);
                    int level = jItem.HasField("level") ? (int)jItem.GetField("level").n : 0;
                    // The duration is truncated to an integer before it is stored as a float, so
                    // 12.7 becomes 12.0.
                    float duration = jItem.HasField("duration") ? (int)jItem.GetField("duration").n : 0;
                    var bonusConfigType = new BonusConfigMng.BonusConfigType();
                    if (jItem.HasField("mask"))
                    {
                        mask = Utils.DecodeUTF(jItem.GetField("mask").str);
                    }

                    if (jItem.HasField("overlay"))
                    {
                        overlay = Utils.DecodeUTF(jItem.GetField("overlay").str);
                    }

                    bonusConfigType._type = type;
                    bonusConfigType.title = title;
                    bonusConfigType.fullDesc = fullDesc;
                    bonusConfigType.shortDesc = shortDesc;
                    bonusConfigType.imageUrl = image;
                    bonusConfigType.duration = duration;
                    bonusConfigType.minLevel = level;
                    bonusConfigType.soldOn = false;
                    bonusConfigType.mask = mask;
                    bonusConfigType.overlay = overlay;
                    // An item is for sale when soldOut is missing or equals 0, and only then is
                    // price read. If price holds both coins and diamonds, the diamonds branch runs
                    // second and wins. For example, {coins:100, diamonds:5} gives soldPrice 5 with
                    // SoldType.diamonds. Without a sale, soldOn stays false and soldPrice is not
                    // set.
                    if (!jItem.HasField("soldOut") || (jItem.HasField("soldOut") && (int)jItem.GetField("soldOut").n == 0))
                    {
                        bonusConfigType.soldOn = true;
                        JSONObject jPrice = jItem.GetField("price");
                        if (jPrice.HasField("coins"))
                        {
                            bonusConfigType.soldPrice = (int)jPrice.GetField("coins").n;
                            bonusConfigType.soldType = BonusConfigMng.SoldType.coins;
                        }

                        if (jPrice.HasField("diamonds"))
                        {
                            bonusConfigType.soldPrice = (int)jPrice.GetField("diamonds").n;
                            bonusConfigType.soldType = BonusConfigMng.SoldType.diamonds;
                        }
                    }

                    // BonusConfigs is a list that is appended to, not keyed by id. An id that
                    // appears twice in one answer therefore gives two entries.
                    // CalculateMaxBonusLelel runs again after each addition.
                    Singleton<BonusConfigMng>.Instance.BonusConfigs.Add(bonusConfigType);
                    Singleton<BonusConfigMng>.Instance.CalculateMaxBonusLelel();
                }

                // Amounts are read whatever the value of BonusConfigSetted. An item without amount
                // keeps the count already stored for its id.
                if (jItem.HasField("amount"))
                {
                    int _amount = (int)jItem.GetField("amount").n;
                    if (Singleton<BonusConfigMng>.Instance.BonusAmounts.ContainsKey(type))
                    {
                        Singleton<BonusConfigMng>.Instance.BonusAmounts[type] = _amount;
                    }
                    else
                    {
                        Singleton<BonusConfigMng>.Instance.BonusAmounts.Add(type, _amount);
                    }
                }
            }

            // The flag flips only when at least one config exists, so an empty items array leaves
            // definition parsing on for the next load.
            if (Singleton<BonusConfigMng>.Instance.BonusConfigs.Count > 0)
            {
                BonusConfigMng.BonusConfigSetted = true;
            }
                
            //slots
            int maxPocket = (int)responce.GetField("maxPocket").n;
            JSONObject pockets = responce.GetField("pockets");
            // SlotConfigs is cleared before it is refilled, so it mirrors the latest pockets
            // array. Each slot id equals its array position, starting at 0.
            Singleton<BonusConfigMng>.Instance.SlotConfigs.Clear();
            int index = 0;
            foreach (var pocket in pockets.list)
            {
                BonusConfigMng.SlotConfigType slotConfigType = new BonusConfigMng.SlotConfigType();
                slotConfigType.id = index;
                if (pocket.HasField("level"))
                {
                    slotConfigType.level = (int)pocket.GetField("level").n;
                }

                if (pocket.HasField("price"))
                {
                    JSONObject jPrice = pocket.GetField("price");
                    if (jPrice.HasField("coins"))
                    {
                        // Pocket prices are parsed from the string form of the field, while item
                        // prices above use the numeric form. A value that does not parse as an int
                        // throws and ends in the catch. When both currencies are present, diamonds
                        // wins here too.
                        slotConfigType.price = int.Parse(jPrice.GetField("coins").str);
                        slotConfigType.soldType = BonusConfigMng.SoldType.coins;
                    }

                    if (jPrice.HasField("diamonds"))
                    {
                        slotConfigType.price = int.Parse(jPrice.GetField("diamonds").str);
                        slotConfigType.soldType = BonusConfigMng.SoldType.diamonds;
                    }
                }

                if (pocket.HasField("item"))
                {
                    slotConfigType.item = (long)pocket.GetField("item").GetField("id").n;
                }

                // The first maxPocket slots are forced free and open. With maxPocket 3, pockets 0,
                // 1 and 2 get price 0 and level 0, while pocket 3 keeps the values read above.
                if (index < maxPocket)
                {
                    slotConfigType.price = 0;
                    slotConfigType.level = 0;
                }

                index++;
                Singleton<BonusConfigMng>.Instance.SlotConfigs.Add(slotConfigType);
            }

            // OnSlotsUpdated runs after the whole list is rebuilt and before the success callback.
            Singleton<BonusConfigMng>.Instance.OnSlotsUpdated();
            CallCallback(new ServerRequestArgs(true, jsonResponce));
        }
        catch (System.Exception ex)
        {
            // Anything already written to BonusConfigMng before the exception stays in place; only
            // the callback reports the failure.
            Debug.LogException(ex);
            CallCallback(new ServerRequestArgs());
        }
    }
}
