using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Вещь в кармане, используемая для подбора/сбора
/// </summary>
public class PosketItem : Sprite
{
    private Vector3 mOriginalScale = Vector3.one;
    private List<KeyValuePair<int, int>> mCombimeMask;

    /// <summary>
    /// Конструктор по умолчанию
    /// </summary>
    public PosketItem()
    {
        mCombimeMask = new List<KeyValuePair<int, int>>();
    }

    /// <summary>
    /// Запаковать
    /// </summary>
    public void ToPacked()
    {
    }

    /// <summary>
    /// Распаковать
    /// </summary>
    public void FromPacked()
    {
    }

    /// <summary>
    /// Комбинировать
    /// </summary>
    /// <param name="item"></param>
    public int Combine(int item)
    {
        return -1;
    }

    /// <summary>
    /// Парсинг узла
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    public override bool Parse(XmlNode node)
    {
        return base.Parse(node);
    }
}
