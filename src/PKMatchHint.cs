/*
 * Fills the rules panel each time it is enabled with the heading and rule text for PKManager's
 * current game type, looked up in a fixed table keyed by the same type strings the lobby and match
 * controllers use.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PKMatchHint : MonoBehaviour
{
    public Text Head;
    public TextMeshProUGUI Body;
    /// <summary>
    /// Each game type maps to a two-item list: index 0 is the heading, index 1 the body, which
    /// carries TextMeshPro color tags and so goes to the TextMeshProUGUI field.
    /// </summary>
    private Dictionary<string, List<string>> HintList = new Dictionary<string, List<string>>()
    {
        {
            "PK Car",new List<string>()
            {
                "单词卡丁车游戏规则",
                    "1.根据给出的汉语，在输入框内拼写出对应单词;\n\n" +
                    "2.答对加一分，答错扣一分;\n\n" +
                    "3.目标分数为30，先完成目标分数的团队获胜且游戏结束。\n\n" +
                    "正确：+1分          错误：-1分"
            }
        }
        ,
        {
            "Trade War",new List<string>()
            {
                "贸易大亨游戏规则",
                "1.<color=#FFD70D>点击我队已有的任意领地，可选择经营与其接壤的目标地，</color>口语成绩>70则为经营成功;\n\n" +
                "2.<color=#FFD70D>未选择目标地，</color>则刷新已经营土地的最低成绩;\n\n" +
                "3.<color=#FFD70D>多人同时抢夺同一目标地，</color>则分高者经营成功;\n\n"+
                "4.每进行一回合，所有已经营的土地成绩减少2分;\n\n" +
                "5.<color=#FFD70D>20回合全部结束或者一队失去所有领土，则游戏结束，</color>总分高的队伍获胜。"
            }
        }
         ,
        {
            "Missile Defense",new List<string>()
            {
                "导弹保卫战游戏规则",
                "1.<color=#FFD70D>点击我队任意导弹，进行录音，</color>录音及格分数随等级发生变化;\n\n" +
                "2.团队每击落一枚导弹，则获得与所在等级一致的分值，<color=#FFD70D>团队累积击落10个导弹，则升一级，共15级;</color>\n\n" +
                "3.<color=#FFD70D>如未击落导弹</color>，则扣3分，并降一级;\n\n" +
                "4.<color=#FFD70D>游戏限时5分钟。</color>"
            }
        }

    };
    private void OnEnable()
    {
        // An unknown type shows a generic heading with a load-failure body and logs the type as an
        // error.
        if(HintList.ContainsKey(PKManager.Instance.currentGameType))
        {
            Head.text = HintList[PKManager.Instance.currentGameType][0];
            Body.text = HintList[PKManager.Instance.currentGameType][1];
        }
        else
        {
            Head.text = "游戏规则";
            Body.text = "加载失败....";
            Debug.LogError(PKManager.Instance.currentGameType);
        }
        
    }
}
