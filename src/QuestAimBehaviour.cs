/*
 * Shows a marker over the microbe named by Hero.Instance.targetId. Awake hides the marker and
 * loads the arrow sprites by index, so arrowSpriteGO needs at least as many entries as arrowNames.
 * Each frame, LateUpdate hides the marker when the id is empty or its microbe is absent. Otherwise
 * it moves the marker onto the microbe and scales it by sizeFactor times the microbe's size.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestAimBehaviour : MonoBehaviour
{
    [SerializeField] private UIAtlas atlas;
    [SerializeField] private List<string> arrowNames;
    [SerializeField] private List<SpriteRenderer> arrowSpriteGO;
    [SerializeField] private GameObject aimView;
    [SerializeField] private float sizeFactor = 0.8f;
    
    private Vector3 myNewPos;

    private void Awake()
    {
        aimView.SetActive(false);
        for (int i = 0; i < arrowNames.Count; i++)
        {
            arrowSpriteGO[i].sprite = FromNGUIAtlasUtils.GetSpriteFromNguiAtlas(atlas, arrowNames[i]);
        }
    }

    private void LateUpdate()
    {
        if (string.IsNullOrEmpty(Hero.Instance.targetId))
        {
            aimView.SetActive(false);
            return;
        }

        // The id is parsed with int.Parse, so a non-empty targetId must be a decimal integer
        // string.
        if (GameObjectFactory._microbeBehaviours.ContainsKey(int.Parse(Hero.Instance.targetId)))
        {
            myNewPos = GameObjectFactory._microbeBehaviours[int.Parse(Hero.Instance.targetId)].transform.position;
            myNewPos.z -= 10f;

            transform.position = myNewPos;

            // Example: a microbe of Size 2 with sizeFactor 0.8 gives a scale of 1.6.
            aimView.transform.localScale =
                Vector3.one * sizeFactor * GameObjectFactory._microbeBehaviours[int.Parse(Hero.Instance.targetId)].Model.Size;

            aimView.SetActive(true);
        }
        else
        {
            aimView.SetActive(false);
        }
    }
}
