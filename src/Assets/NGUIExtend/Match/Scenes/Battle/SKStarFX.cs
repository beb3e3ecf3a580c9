/*
 * Plays a row of star effects one after another, centered on this object. Play places the first
 * num effects, hides all of them, then starts the first; each effect's animation trigger tagged
 * next starts the following one until num have played.
 */
using UnityEngine;
using SmoothMoves;

public class SKStarFX : MonoBehaviour {

    private float starPosX;
    private int cur_id;

    public BoneAnimation[] fxArr;
    public float intevalWith = 100;
    public int num = 1;

    void Awake() {
        // Starts hidden; Play activates it.
        gameObject.SetActive(false);
    }

    public void Init(int num) {
        this.num = num;
    }

    public void Play() {
        Play(num, intevalWith);
    }

    public void Play(int num) {
        Play(num, intevalWith);
    }

    public void Play(int num, float intevalWith) {
        gameObject.SetActive(true);

        cur_id = -1;
        this.num = num;
        this.intevalWith = intevalWith;
        // Centers the row: num 3 with spacing 100 gives x = -100, 0 and 100.
        starPosX = (1 - num) * intevalWith / 2;
        // num must not exceed fxArr.Length.
        for (int i = 0; i < num; i++) {
            fxArr[i].gameObject.transform.localPosition = new Vector2(starPosX + intevalWith * i, 0);
        }

        for(int i=0;i<fxArr.Length;i++) {
            fxArr[i].gameObject.SetActive(false);
        }

        PlayNextFX();
    }

    private void PlayNextFX() {
        cur_id++;

        if (cur_id >= num) {
            return;
        }

        // Clearing earlier delegates keeps a replayed effect from calling UserTrigger more than
        // once.
        fxArr[cur_id].RemoveAllUserTriggerDelegate();
        fxArr[cur_id].RegisterUserTriggerDelegate(UserTrigger);
        fxArr[cur_id].Play();
        fxArr[cur_id].gameObject.SetActive(true);
    }

    public void UserTrigger(UserTriggerEvent tEvent) {
        if (tEvent.tag.Equals("next")) {
            PlayNextFX();
        }
    }
}
