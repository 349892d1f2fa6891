/// <summary>
/// Result objects handed to request callbacks. The base class pairs a success flag with the raw
/// JSON answer, and subclasses add the extra data one request returns, such as the spun slot or an
/// upgraded tie id. Every class has a parameterless constructor that gives the failure default
/// (false and an empty string) and one that takes explicit values.
/// </summary>
public class ServerRequestArgs {
    /// <summary>
    /// Each request's parser sets this flag by its own rule, so for some requests any answer counts
    /// as success.
    /// </summary>
    public bool isSuccess;
    /// <summary>
    /// Holds the raw answer text, or an empty string in the default result. Some failures still
    /// carry the raw text, as a spin without rewardIndex does.
    /// </summary>
    public string jsonAnswer;

    public ServerRequestArgs() {
        isSuccess = false;
        jsonAnswer = string.Empty;
    }

    public ServerRequestArgs(bool _isSuccess, string _json) {
        isSuccess = _isSuccess;
        jsonAnswer = _json;
    }
}

public class BuyItemServerRequestArgs : ServerRequestArgs {
    /// <summary>
    /// This stays 0 when the parameterless constructor is used.
    /// </summary>
    public int byedItemId;
    public BuyItemServerRequestArgs():base() {
    }

    public BuyItemServerRequestArgs(bool _isSuccess, string _json, int _itemId):base(_isSuccess, _json) {
        byedItemId = _itemId;
    }
}
public class EquipHatServerRequestArgs : ServerRequestArgs {
    public string hatId;
    public EquipHatServerRequestArgs()
        : base() {
    }

    public EquipHatServerRequestArgs(bool _isSuccess, string _json, string _hatId)
        : base(_isSuccess, _json) {
        hatId = _hatId;
    }
}

public class UpgradeTieServerRequestArgs : ServerRequestArgs {
    public string tieId;
    public UpgradeTieServerRequestArgs()
        : base() {}

    public UpgradeTieServerRequestArgs(bool _isSuccess, string _json, string _tieId) : base(_isSuccess, _json) {
        tieId = _tieId;
    }
}

public class GetSaltServerRequestArgs : ServerRequestArgs {
    public string salt;
    public GetSaltServerRequestArgs()
        : base() { }

    public GetSaltServerRequestArgs(bool _isSuccess, string _json, string _salt)
        : base(_isSuccess, _json) {
        salt = _salt;
    }
}

public class RouletteSpinServerRequestArgs : ServerRequestArgs {
    /// <summary>
    /// A failed spin carries slot -1 and id -2. The parameterless constructor leaves both at 0, so
    /// only the four-argument form carries those markers.
    /// </summary>
    public int slot;
    public int id;
    public RouletteSpinServerRequestArgs()
        : base() { }

    public RouletteSpinServerRequestArgs(bool _isSuccess, string _json, int _slot, int _id)
        : base(_isSuccess, _json) {
        slot = _slot;
        id = _id;
    }
}

public class UnlockChestServerRequestArgs : ServerRequestArgs {
    public string chestId;
    public UnlockChestServerRequestArgs()
        : base() { }

    public UnlockChestServerRequestArgs(bool _isSuccess, string _json, string _chestId) : base(_isSuccess, _json) {
        chestId = _chestId;
    }
}

public class OpenChestServerRequestArgs : ServerRequestArgs {
    /// <summary>
    /// This is null in the default result.
    /// </summary>
    public ChestPrizeResultModel model;
    public OpenChestServerRequestArgs() : base() { }

    public OpenChestServerRequestArgs(bool _isSuccess, string _json, ChestPrizeResultModel _model) : base(_isSuccess, _json) {
        model = _model;
    }
}

/// <summary>
/// Adds no fields over the base class and serves as the result type of RouletteDataRequest.
/// </summary>
public class RouletteServerRequestArgs : ServerRequestArgs {
    public RouletteServerRequestArgs() : base() { }

    public RouletteServerRequestArgs(bool _isSuccess, string _json) : base(_isSuccess, _json) { }
}
