/*
 * Shows one row of a room list, either as a city heading or as a room the player can join,
 * labelled with a name from a fixed list and the room's player count. Setup and SetupWithCity
 * switch which widgets are visible. The play button hides the UI and asks LifeCycleManager to
 * start a round in the stored room.
 */
using UnityEngine;

public class ServerRoomSelectWindowItem : MonoBehaviour
{
    [SerializeField]
    private UILabel cityNameLabel;
    [SerializeField]
    private UILabel roomNameTextField;
    [SerializeField]
    private UIButton playButton;

    private string roomId;
    private UIActionsHelper buttonHelper;

    /// <summary>
    /// 24 names; GetRoomNameByID picks one by the numeric room id modulo the list length.
    /// </summary>
    private string[] roomNames = {"Омега", "Альфа", "Бета", "Гамма", "Дельта", "Эпсилон", "Дзета",
                                  "Эта", "Тета", "Йота", "Каппа", "Ламбда", "Мю", "Ню", "Кси", "Омикрон",
                                  "Пи", "Ро", "Сигма", "Тау", "Ипсилон", "Фи", "Хи", "Пси"};
    void Awake()
    {
        // The press handler is wired once on creation, so a row set up again keeps a single
        // subscription.
        buttonHelper = new UIActionsHelper();
        buttonHelper.SubscribeToOnPressEvent(playButton, OnButtonConnect);
    }

    public void Setup(string roomId)
    {
        this.roomId = roomId;
        NGUITools.SetActive(cityNameLabel.gameObject, false);
        NGUITools.SetActive(roomNameTextField.gameObject, true);
        NGUITools.SetActive(playButton.gameObject, true);

        ServerRoomModel roomModel = Singleton<PlayerModelManager>.Instance.serverRoomsModel.GetRoomById(roomId);

        roomNameTextField.text = GetRoomNameByID(roomId) + string.Format(" ({0})", roomModel.playersCount);
    }

    public void SetupWithCity(string cityName)
    {
        NGUITools.SetActive(cityNameLabel.gameObject, true);
        NGUITools.SetActive(roomNameTextField.gameObject, false);
        NGUITools.SetActive(playButton.gameObject, false);

        cityNameLabel.text = cityName;
    }

    public void OnButtonConnect()
    {
        Singleton<UIManager>.Instance.HideScreen();
        Singleton<UIManager>.Instance.HideWindow<ChooseServerRoomWindow>();
        Singleton<LifeCycleManager>.Instance.TryStartRound(this.roomId);
    }

    /// <summary>
    /// Builds the display name: id 25 gives roomNames[1] plus " 1", id 5 gives roomNames[5] plus "
    /// 0"; int.Parse throws if the id is not numeric, and level -1 appends " [DEV]".
    /// </summary>
    string GetRoomNameByID(string roomId)
    {
        ServerRoomModel roomModel = Singleton<PlayerModelManager>.Instance.serverRoomsModel.GetRoomById(roomId);
        int nameOffset = int.Parse(roomModel.id) % roomNames.Length;
        // Integer division already floors, and an int's ToString is never empty, so the suffix is
        // a space plus the quotient.
        string postName = Mathf.FloorToInt(int.Parse(roomModel.id) / roomNames.Length).ToString() ; //0,1...n
        if (string.IsNullOrEmpty(postName))
        {
            postName = string.Empty;
        }
        else
        {
            postName = " " + postName;
        }
        string resultName = roomNames[nameOffset] + postName;

        if (roomModel.level == -1) 
        {
            resultName += " [DEV]";
        }

        return resultName;
    }
}
