using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loaded from Resources by the Excel importer, one row per FloorStrengthIndex.
/// </summary>
[ExcelAsset(AssetPath = "Resources/")]
public class D_DungeonData : ScriptableObject
{
    public List<DungeonData> Sheet1;
}
