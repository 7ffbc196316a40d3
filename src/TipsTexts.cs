/*
 * One tip row: a title, body text and an openStage number.
 */
using UnityEngine;
using System;

[Serializable]
public class TipsTexts
{
    public string title;
    public string text;
    public int openStage;
}
