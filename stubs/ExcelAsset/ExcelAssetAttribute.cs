// Stand-in for the Excel importer's ExcelAssetAttribute: marks a ScriptableObject that the
// importer fills from a spreadsheet; AssetPath is where the asset is written.
using System;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ExcelAssetAttribute : Attribute
{
    public string AssetPath { get; set; }
}
