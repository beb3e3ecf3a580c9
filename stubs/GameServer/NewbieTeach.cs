// Area 20 of the game's server stand-in: the newbie tutorial's step (J77). The client moves KCharInfo.mStep on by
// itself and sends no step; the server keeps the step that the client goes on to with each action it sees, so that
// the next entry (the answers' "step") resumes there.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class GameActions
    {
        /// KNewbieTeachManager.KNewbieTeach.New_LotteryKiss_Init (= New_ClickLotteryPanel).
        public const int STEP_LOTTERY_KISS_INIT = 49;

        /// (action, the step at which the client sends it) -> the step that the client goes on to.
        static readonly Dictionary<(NetAction, int), int> sTeachSteps = new Dictionary<(NetAction, int), int>
        {
            // KMainSceneManager.NCDCallback_FirstGift
            [(NetAction.TAKE_GIFT, STEP_TAKE_FIRST_GIFT)] = STEP_LOTTERY_KISS_INIT,
        };

        /// After an action went through: the character's step moves on as the client's does.
        void SaveTeachStep(Request r, JsonObject ans)
        {
            var c = mState.FindChar(r.CharUid);
            if (c == null || !sTeachSteps.TryGetValue((r.Action, c.Step), out int next)) return;
            c.Step = next;
            if (ans.ContainsKey("step")) ans["step"] = next;
        }
    }
}
