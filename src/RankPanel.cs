/*
 * Rebuilds the leaderboard each time the panel is enabled. It asks UserDataMgr for rank data; in
 * the callback it destroys the previous rows, instantiates one RankItem per entry under Content
 * and fills the player's own row. Closing only deactivates the panel, so reopening sends a fresh
 * request.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankPanel : MonoBehaviour
{
    public GameObject RankItemPrefab;
    public Transform Content;
    public Button btn_close;

    public RankItem selfItem;
    private void Awake()
    {
        btn_close.onClick.AddListener(OnCloseClick);
    }

    void OnCloseClick()
    {
        gameObject.SetActive(false);
    }
    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// 这个方法 当物体显示的时候运行
    /// </summary>
    private void OnEnable()
    {
        //排行榜接口
        UnitySingleton<UserDataMgr>.Instance.GetRankData((isSuccess) =>
        {
            //清空滑动列表的子物体 也就是上一次的界面
            ClearChild();

            // The list is cleared and rebuilt from the current rankItemDatas whatever isSuccess
            // reports.
            SetRankData();
        });

    }

    //给Item赋值的方法
    void SetRankData()
    {
        foreach (var item in UnitySingleton<UserDataMgr>.Instance.rankItemDatas)
        {
            GameObject rankItem = Instantiate(RankItemPrefab, Content);
            RankItem ri = rankItem.GetComponent<RankItem>();
            ri.SetItemData(item.index, item.id, item.score);
        }

        // When self is null the player's own row keeps the values from its previous fill.
        if (UnitySingleton<UserDataMgr>.Instance.self != null)
        {
            selfItem.SetItemData(UnitySingleton<UserDataMgr>.Instance.self.index, UnitySingleton<UserDataMgr>.Instance.self.id, UnitySingleton<UserDataMgr>.Instance.self.score);
        }


    }
    //清除所有子物体
    void ClearChild()
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed during the loop
        // and every old row is removed; until then the old rows sit beside the new ones.
        for (int i = 0; i < Content.childCount; i++)
        {
            Destroy(Content.GetChild(i).gameObject);
        }
    }
    // Update is called once per frame
    void Update()
    {

    }
}

public class RankItemData
{
    public string index;
    public string id;
    public string score;
    /// <summary>
    /// index, id and score are kept as text; RankItem parses index as the rank.
    /// </summary>
    public RankItemData(string index, string id, string score)
    {
        this.index = index;
        this.id = id;
        this.score = score;
    }
}
