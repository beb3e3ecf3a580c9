/*
 * Shows one entry of the country log list. CreateFromTo clones a template object under a parent
 * and stacks each copy HEIGHT lower per index. Init writes the label from a CountryLog and hides
 * the replay button for text-only entries. CountryLog parses one JSON log record, prefixes its
 * formatted time, and reads its data field as a replay battle id. Pressing replay starts that
 * battle's replay, and when it ends the main scene is reloaded with the country sub-panel queued
 * to reopen.
 */
using UnityEngine;

/// <summary>
/// 势力日志对象,并绑定响应事件
/// </summary>
public class SKCountryLogObj :MonoBehaviour
{
    public static float HEIGHT = 70f;

    public UIButton btnReplay;
    public UILabel label;

    private CountryLog _log;

    void Awake() 
    {
        UIEventListener.Get(btnReplay.gameObject).onClick = OnClickEventReplay;
    }
    
    /// <summary>
    /// 将战斗日志对象附着到战斗日志主对象上。
    /// </summary>
    /// <param name="logMainObj">战斗日志主对象</param>
    /// <param name="_logObj">战斗日志对象</param>
    /// <param name="i">序列，从上至下地依次附着，第一个是：0</param>
    public static SKCountryLogObj CreateFromTo(GameObject logMainObj, SKCountryLogObj _logObj, int i)
    {
        GameObject go = (GameObject)Instantiate(_logObj.gameObject);

        go.SetActive(true);
        go.transform.parent = logMainObj.transform;
        go.transform.localScale = Vector3.one;
        // Rows stack downward: with HEIGHT 70, index 0 sits at y 0 and index 2 at y -140.
        go.transform.localPosition = new Vector3(0, -1 * HEIGHT * i, 0);
        return go.GetComponent<SKCountryLogObj>();
    }

    public void Init(CountryLog log)
    {
        _log = log;
        label.text = log.GetContent();
        if (log.IsLogOnly())
        {
            btnReplay.gameObject.SetActive(false);
        }
    }

    public void OnClickEventReplay(GameObject gObj)
    {
        // GetReplayID gives -1 when data is not an integer, and in that case no replay starts.
        int battle_id = _log.GetReplayID();
        if (battle_id >= 0)
        {
            SKBattleDataManager.StartReplay(KCoreManager.GetInst().mConnectPanel, battle_id, new CommCallbackWithObj(BattleEndProc));
        }
    }
    
    public void BattleEndProc(object obj)
    {
        // Sub-panel id 2 matches the case in which SKCountryMain.OpenPanel skips the reload and
        // opens the official panel directly.
        KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.CountryBattle, 2);
        KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
    }
}



public class CountryLog
{
    public long char_uid;
    public int type;
    public string content;
    public string data;
    public int time;

    public CountryLog( LitJson.JsonData json )
    {
        char_uid = json["char_uid"].toLong();
        type = json["type"].toInt();
        content = json["content"].toString();
        data = json["data"].toString();
        time = json["time"].toInt();
    }
    
    public string GetContent()
    {
        return "["+ KDateUtil.sGetSKFormatedDate(time) + "]\n" + content;
    }
    
    public bool IsLogOnly()
    {
        // A null, empty or "-1" data field marks an entry with nothing to replay.
        return data == null|| data.Equals(string.Empty) || data.Equals("-1");
    }
    
    public int GetReplayID()
    {
        int result = -1;
        // Any parse failure, whether non-numeric text, overflow or null, is swallowed and leaves
        // -1.
        try
        {
            result = int.Parse(data);
        }
        catch (System.Exception)
        {

        }
        return result;
    }
}
