/*
 * Excel-imported asset whose Sheet1 holds one TipsTexts row per tip.
 */
using System.Collections.Generic;
using UnityEngine;

[ExcelAsset(AssetPath = "Resources/")]
public class D_TipsTexts : ScriptableObject {
    public List<TipsTexts> Sheet1;

    public D_TipsTexts() {
    }
}
