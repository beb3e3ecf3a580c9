using System;
using System.Text;

public class KDateUtil
{
    public static int ONE_DAY = 86400;
    //得到系统现在时间    
    /**
     * 获取当前是几点
     * @return int
     */
    public static int sGetNowHour()
    {
        return DateTime.Now.Hour;
    }

    /**
    * 获取今天是几点。
    * @return int
    */
    public static int sGetNowHourByTS(int timeStamp)
    {
        DateTime clientDate = sGetDateTimeFromTS(timeStamp);
        return clientDate.Hour;

    }
    public static int sGetNowTimestamp()
    {
        // Ticks are 100 ns, so dividing by 10,000,000 gives whole seconds.
        return (int)((DateTime.Now.ToLocalTime().Ticks - DateTime.Parse("1970-01-01 00:00:00").ToLocalTime().Ticks) / 10000000);
    }
    /// <summary>
    /// 得到两个时间，相隔的天数。
    /// </summary>
    /// <param name="timeStamp">
    /// A <see cref="System.Int32"/>
    /// </param>
    /// <returns>
    /// A <see cref="System.Int32"/>
    /// </returns>
    public static int sGetIntervalDay(int timeStamp)
    {
        int currentTimeStamp = KDateUtil.sGetNowTimestamp();
        // Dividing the ticks of local midnight by TicksPerDay gives a day number. The difference
        // therefore counts midnights crossed, not 24-hour spans; e.g. 23:59 yesterday to 00:01
        // today gives 1.
        int currDay = (int)(sGetDateTimeFromTS(currentTimeStamp).Date.Ticks / TimeSpan.TicksPerDay);//20090330 ,得到 相差的天数。。  
        int timeStampDay = (int)(sGetDateTimeFromTS(timeStamp).Date.Ticks / TimeSpan.TicksPerDay);//20090310  
        return currDay - timeStampDay;
    }
    /// <summary>
    /// 是否是另外一天 。
    /// </summary>
    /// <param name="timeStamp">
    /// A <see cref="System.Int32"/>
    /// </param>
    /// <returns>
    /// A <see cref="System.Boolean"/>
    /// </returns>
    public static bool sIsAnotherDay(int timeStamp)
    {
        if (sGetIntervalDay(timeStamp) > 0)
            return true;
        return false;
    }
    /// <summary>
    /// Unlike sIsAnotherDay, this is also true when timeStamp falls on a later local day.
    /// </summary>
    public static bool sIsAnotherDay_Real(int timeStamp)
    {
        if (sGetIntervalDay(timeStamp) != 0)
            return true;
        return false;
    }
    //显示年月日
    //210　如果是今天的话显示时分（11：45），非今天，精确到日（2008-9-20）
    /// <summary>
    /// 获取格式化日期。样子如：9：1  or 2009-9-10
    /// </summary>
    /// <param name="dateTS">
    /// A <see cref="System.Int32"/>
    /// </param>
    /// <returns>
    /// A <see cref="System.String"/>
    /// </returns>
    public static String sGetKFormatedDateByTS(int dateTS)
    {

        DateTime clientDate = sGetDateTimeFromTS(dateTS);
        // Earlier days show the date. Today and later days show the time in the current culture's
        // long time pattern ("T").
        if (System.DateTime.Now.Date > clientDate.Date)
            return String.Format("{0:yyyy-MM-dd}", clientDate);
        else
            return String.Format("{0:T}", clientDate);


    }
    //如果是今天的话显示时分（11：45），非今天，精确到日  
    public static String sGetSKFormatedDate(int dateTS)
    {


        DateTime clientDate = sGetDateTimeFromTS(dateTS);

        if (System.DateTime.Now.Date > clientDate.Date)
            return String.Format("{0:MM-dd HH:mm}", clientDate);
        else
            return String.Format("{0:HH:mm}", clientDate);  //如果时当天的话，显示时分

    }
    /// <summary>
    /// 将时间戳转换为本地时间。转换后的样子，可以为"2009-10-10 10:10:20"
    /// </summary>
    /// <param name="dateTS">
    /// A <see cref="System.Int32"/>
    /// </param>
    /// <returns>
    /// A <see cref="DateTime"/>
    /// </returns>
    public static DateTime sGetDateTimeFromTS(int dateTS)
    {
        StringBuilder dateStr = new StringBuilder();
        // The epoch is converted to local time, so the returned value is local.
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        //将long值转为DateTime
        long ticks = long.Parse(dateTS + "0000000");
        TimeSpan toNow = new TimeSpan(ticks);
        DateTime dt = dtStart.Add(toNow);
        return dt;
    }
}
