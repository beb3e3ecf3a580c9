/*
 * Pops floating numbers from a fixed pool of clones of mLabelBase. Start builds the pool and hides
 * the base. Each SetNumberAnim call takes the first inactive label, places and scales it, and
 * tweens it 100 units up over half a second. iTween then calls _AnimNumberDisappear by name, which
 * deactivates the label and returns it to the pool. The direction overload also picks a font and
 * spaces out numbers per direction lane through count and lastTime.
 */
using UnityEngine;
using System.Collections;

public class KFX_NumberAnimManager : MonoBehaviour {

    public UILabel mLabelBase;
    public UIFont fontDamage, fontCrit, fontHP, fontSP;
    public int mPreApplyNum = 1; //預先制作幾個生成數值的字元。

    /// <summary>
    /// The pool never grows after Start, so when every label is active a new number is not shown at
    /// all.
    /// </summary>
    private System.Collections.ArrayList _mArrayList = new System.Collections.ArrayList();
    /// <summary>
    /// This base scale is captured once in Start. Each call multiplies its x and y by size and
    /// leaves z alone, so sizes never compound when a label is reused.
    /// </summary>
    private Vector3 _v3Scale;

    public const float TIME_DELTA = 0.1f;
    /// <summary>
    /// Per-lane state, indexed by GetId: the number of staggered numbers still moving, and the time
    /// the last one was requested.
    /// </summary>
    private int[] count = new int[2];
    private float[] lastTime = new float[2];

    public enum FONT_TYPE { Damage = 0, Crit, HP, SP };


	void Start () {
        _v3Scale = mLabelBase.transform.localScale;
        for (int i = 0; i < mPreApplyNum; i++)
        {
            GameObject _go = (GameObject)Instantiate(mLabelBase.gameObject);
            _go.SetActive(false);
            _go.transform.parent = mLabelBase.transform.parent;
            _go.transform.localScale = _v3Scale;
            _mArrayList.Add(_go.GetComponent<UILabel>());
        }
        mLabelBase.gameObject.SetActive(false);
	}

    //使用sprite做為數字字體生產。
    public void SetNumberAnim(string numStr, Vector3 v3Pos, Color colorTint)
    {
        SetNumberAnim(numStr, v3Pos, colorTint, 1.0f);
    }
    public void SetNumberAnim(string numStr, Vector3 v3Pos, Color colorTint, float size)
    {
        for (int i = 0; i < _mArrayList.Count; i++)
        {
            UILabel _go = (UILabel)_mArrayList[i];
            if (!_go.gameObject.activeSelf)
            {
                _go.gameObject.SetActive(true);
                Vector3 tScale = _v3Scale;
                tScale.x *= size;
                tScale.y *= size;
                _go.transform.localScale = tScale;
                _go.color = colorTint;
                Vector3 _toV3Post = new Vector3(v3Pos.x, v3Pos.y + 100.0f, v3Pos.z);
                _go.text = numStr;
                _go.transform.localPosition = v3Pos;
                float actionDelay = 0;

                // The pool index travels in oncompleteparams so the completion handler can find
                // the label. Only one element is passed here, so this path never touches the lane
                // counts.
                iTween.MoveTo(_go.gameObject, iTween.Hash(
                    "delay",actionDelay,
                    "position", _toV3Post,
                    "islocal", true,
                    "time", 0.5f,
                    "oncomplete", "_AnimNumberDisappear",
                    "oncompletetarget", this.gameObject,
                    "oncompleteparams", new int[] { i }));
                break;
            }
        }
    }

    public void SetNumberAnim(int direction, FONT_TYPE fType, string numStr, Vector3 v3Pos, float size)
    {
        for (int i = 0; i < _mArrayList.Count; i++)
        {
            UILabel _go = (UILabel)_mArrayList[i];
            if (!_go.gameObject.activeSelf)
            {
                _go.gameObject.SetActive(true);
                Vector3 tScale = _v3Scale;
                tScale.x *= size;
                tScale.y *= size;
                _go.transform.localScale = tScale;

                switch (fType)
                {
                    case FONT_TYPE.Damage:
                        _go.font = fontDamage;
                        break;
                    case FONT_TYPE.Crit:
                        _go.font = fontCrit;
                        break;
                    case FONT_TYPE.HP:
                        _go.font = fontHP;
                        break;
                    case FONT_TYPE.SP:
                        _go.font = fontSP;
                        break;
                }

                Vector3 _toV3Post = new Vector3(v3Pos.x, v3Pos.y + 100.0f, v3Pos.z);
                _go.text = numStr;
                _go.transform.localPosition = v3Pos;
                // A positive delay hides the label by zeroing its alpha. Show restores full alpha
                // when the ScaleFrom of the same length finishes, which is when the delayed MoveTo
                // starts.
                float actionDelay = GetActionDelay(direction);
                if (actionDelay > 0)
                {
                    _go.color = new Color(1, 1, 1, 0);
                    iTween.ScaleFrom(_go.gameObject, iTween.Hash(
                        "time", actionDelay,
                        "oncompletetarget", this.gameObject,
                        "oncomplete", "Show", "oncompleteparams", new int[] { i, direction }));
                }

                iTween.MoveTo(_go.gameObject, iTween.Hash(
                    "delay", actionDelay,
                    "position", _toV3Post,
                    "islocal", true,
                    "time", 0.5f,
                    "oncomplete", "_AnimNumberDisappear",
                    "oncompletetarget", this.gameObject,
                    "oncompleteparams", new int[] { i, direction }));
                break;
            }
        }
    }

    /// <summary>
    /// Public and taking int[] because iTween invokes it by name with the oncompleteparams array;
    /// data[0] is the pool index.
    /// </summary>
    public void Show(int[] data)
    {
        UILabel _go = (UILabel)_mArrayList[data[0]];
        _go.color = new Color(1, 1, 1, 1);
    }

    void _AnimNumberDisappear(int []data)
    {
        // Only two-element params, which come from the direction overload, decrement the lane
        // count, because only that overload raised it in GetActionDelay.
        if (data.Length > 1) count[GetId(data[1])]--;
        UILabel _go = (UILabel)_mArrayList[data[0]];
        _go.gameObject.SetActive(false);
    }

    public float GetActionDelay(int direction)
    {
        int id = GetId(direction);

        float delay = 0;
        float time = Time.time;
        // The required gap grows with the numbers still in flight. With count 0, last 10.00 and
        // now 10.02, the gap is 0.1 and the delay 0.08. A second call at 10.03 has count 1, a gap
        // of 0.2 and a delay of 10.22 - 10.03 = 0.19.
        float _delta = TIME_DELTA * (count[id] + 1);
        if (time < lastTime[id] + _delta) {
            delay = System.Math.Max(0, lastTime[id] + _delta - time);
        }
        // lastTime stores the request time, not the delayed start time, so the growing gap alone
        // spaces out the later numbers.
        lastTime[id] = time;
        count[id]++;
        return delay;
    }

    public int GetId(int direction)
    {
        // Only direction 1 gets its own lane; every other value, including negatives, shares lane
        // 0.
        if (direction == 1) return 1;
        else return 0;
    }
}
