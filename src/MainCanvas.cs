/*
 * Wires the info and rank buttons in Awake: the info button toggles a panel showing the user's ID,
 * and the rank button opens the rank panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainCanvas : MonoBehaviour {
    public GameObject PrivatePanel;
    public GameObject RankPanel;

    public Button btn_MyInfo;
    public Button btn_Rank;

    public GameObject myInfo;
    bool isShow;
    public Text txt_ID;

    private void Awake()
    {
        btn_MyInfo.onClick.AddListener(OnMyInfoClick);
        btn_Rank.onClick.AddListener(OnRankClick);
    }


    void OnMyInfoClick()
    {
        // isShow starts false, so the first click shows the panel and the second hides it; the ID
        // text is refreshed on every click.
        isShow = !isShow;

        txt_ID.text = "ID:" + UnitySingleton<UserDataMgr>.Instance.ID;
        myInfo.SetActive(isShow);
    }

    public void ShowPrivatePanel()
    {
        PrivatePanel.SetActive(true);
    }

    void OnRankClick()
    {
        RankPanel.SetActive(true);
    }
}
