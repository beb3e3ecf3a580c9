// Stands in for the Umeng analytics SDK (Umeng.GA): every report is accepted and dropped.
namespace Umeng
{
    public class GA
    {
        public enum BonusSource { Source4 = 4, Source5 = 5 }

        public static void Buy(string item, int amount, double price) { }

        public static void Bonus(double coin, BonusSource source) { }

        public static void FinishLevel(string level) { }

        public static void FailLevel(string level) { }

        public static void SetUserLevel(string level) { }
    }
}
