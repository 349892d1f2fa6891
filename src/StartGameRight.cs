/*
 * Right panel of the start screen, showing the player's chests. Awake spawns the widgets once.
 * While shown, the panel redraws them from the chests model and listens for its changes, and it
 * removes the listener on hide.
 */
using UnityEngine;
using System.Collections.Generic;

public class StartGameRight : BaseWindow
{
    [SerializeField]
    private GameObject chestPrefab;
    [SerializeField]
    private List<GameObject> chestsGrid;

    [SerializeField]
    private List<ChestWidget> _chests = new List<ChestWidget>();

    public override void Awake()
    {
        base.Awake();

        // Spawns five widgets into the first five grid slots, so chestsGrid needs at least five
        // entries; each is named by its index.
        for (int i = 0; i < 5; i++)
        {
            GameObject go = chestPrefab.Spawn(chestsGrid[i].transform);
            go.name = i.ToString();
            _chests.Add(go.GetComponent<ChestWidget>());
        }
    }

    protected override void OnShow(BaseWindowOpenArgs args)
    {
        ChestModelsChanged();
        Singleton<PlayerModelManager>.Instance.chestsModel.AddListenerOnChange(ChestModelsChanged);
    }

    protected override void OnHide()
    {
        Singleton<PlayerModelManager>.Instance.chestsModel.RemoveListenerOnChange(ChestModelsChanged);
    }

    void ChestModelsChanged()
    {
        Debug.Log("# ChestModelsChanged");

        for (var i = 0; i < _chests.Count; i++)
        {
            // Widget i shows model i; a null model resets that widget.
            var chestModel = Singleton<PlayerModelManager>.Instance.chestsModel.GetChestModelByIndex(i);
            if (chestModel != null)
            {
                _chests[i].Settup(chestModel);
            }
            else
            {
                _chests[i].ToInitState();
            }
        }
    }
}
