/*
 * Fills a tips panel from the D_TipsTexts resource. Below MaxProgress it shows the tip at index
 * tipsProgress, in order; after that it shows a random tip whose openStage is 0 or the current
 * stage number.
 */
using System.Collections.Generic; //Listとして使うとき追加
using UnityEngine;
using UnityEngine.UI;

public class TipsSetter : MonoBehaviour
{
    public int MaxProgress = 4;

    [SerializeField] Text textBox;
    [SerializeField] Text titleBox;
    public void SetTips(int tipsProgress)
    {
        List<int> lists = new List<int>(10);
        List<TipsTexts> tipsLists = Resources.Load<D_TipsTexts>("D_TipsTexts").Sheet1;

        int tipIndex = 0;
        if(tipsProgress >= MaxProgress)
        {
            int currentStage = StageSetter.StageNumber;
            for(int i = 0; i < tipsLists.Count; i++)
            {
                if(tipsLists[i].openStage == currentStage || tipsLists[i].openStage == 0)
                {
                    lists.Add(i);
                }
            }
            // lists must not be empty here. The integer Random.Range excludes its upper bound, so
            // any collected index can be picked.
            tipIndex = lists[Random.Range(0, lists.Count)];
        }
        else
        {
            tipIndex = tipsProgress;
        }

        titleBox.text = "Tips : " + tipsLists[tipIndex].title;
        textBox.text = tipsLists[tipIndex].text;
    }
}
