/*
 * Fills one leaderboard row: ranks 1 to 3 show a sprite, other ranks show their number, and the ID
 * is partly masked.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankItem : MonoBehaviour {
    public Image img_Rank;

    public Text txt_Rank;
    public Text txt_ID;
    public Text txt_Score;


    public void SetItemData(string index,string id,string score)
    {
        // index must parse as an integer of at least 1; ranks 1 to 3 pick rankSprite entries 0 to
        // 2, and int.Parse throws on non-numeric text.
        int rank = int.Parse(index);
        if (rank <= 3)
        {
            img_Rank.sprite = MenuController.Instance.rankSprite[rank-1];
            img_Rank.gameObject.SetActive(true);
            txt_Rank.gameObject.SetActive(false);
        }
        else
        {
            img_Rank.gameObject.SetActive(false);
            txt_Rank.gameObject.SetActive(true);
            txt_Rank.text = rank.ToString();
        }

        // Keeps the first and last three characters, so 12345678 becomes ID:123***678; id needs at
        // least three characters.
        txt_ID.text = "ID:" + id.Substring(0, 3) + "***" + id.Substring(id.Length - 3, 3);
        txt_Score.text = score;

    }

    // Update is called once per frame
    void Update () {
		
	}
}
