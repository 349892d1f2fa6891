/*
 * Singleton that holds the shared player data models for other code to read through the instance.
 * Awake creates nine of the fourteen models and restores the last chosen skin id. The roulette,
 * friend gift, friend request prize, friend invite and friend request fields are not created here.
 */
using UnityEngine;

public class PlayerModelManager : Singleton<PlayerModelManager>
{
    public ServerRoomsModel serverRoomsModel;

    public VIPStatusModel vipStatusModel;

    public SkinPacksModel skinPacksModel;

    public TieModel tiesModel;

    public HatModel hatsModel;

    public ScoreModel scoreModel;

    public ChestsModel chestsModel;

    public WalletsModel walletsModel;

    public UserInfoModel userInfoModel;

    public RouletteModel rouletteModel;

    public SocialFriendRequestPrizeModel friendGiftModel;

    public SocialFriendRequestPrizeModel friendRequestPrizeModel;

    public FriendInviteModel friendInviteModel;

    public FriendRequestModel friendRequestModel;

    protected override void Awake()
    {
        base.Awake();
        serverRoomsModel = new ServerRoomsModel();
        tiesModel = new TieModel();
        hatsModel = new HatModel();
        vipStatusModel = new VIPStatusModel();
        skinPacksModel = new SkinPacksModel();
        scoreModel = new ScoreModel();
        chestsModel = new ChestsModel();
        walletsModel = new WalletsModel();
        userInfoModel = new UserInfoModel();
        // The skin id is applied after skinPacksModel is constructed, and userInfoModel.Setup runs
        // last, once every model created here exists.
        skinPacksModel.curAvatarId = PlayerProfile.GetLastPlayerSkin();
        userInfoModel.Setup();
    }

}
