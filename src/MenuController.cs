using UnityEngine;

public class MenuController : UnitySingleton<MenuController>
{
    /// <summary>
    /// 排行榜前三名的奖牌图片，下标 0 到 2 对应第 1 到 3 名
    /// </summary>
    public Sprite[] rankSprite;
}
