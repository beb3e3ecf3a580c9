/*
 * Collects static helpers used across the client. They cover zero-padded numbers and regex
 * matching, writing and reading files under Unity's persistent data path, and shuffling an int
 * array with the seeded KRandom generator. Others return Vector3 copies with changed components,
 * create NGUI sprites and GameObjects under a parent, format second counts as time text, measure
 * label text, pick objects by raycast and tint widgets. The file helpers share
 * GetPersistentFilePath, so relative names given to the writers and to LoadFileBytes resolve to
 * the same folder, and the writers create missing parent folders first.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections;
using System.Text;
using LitJson;


public class KUtil {
    /// <summary>
    /// Second counts used by sParseTimeSeconds: 60, 3600 and 86400.
    /// </summary>
    public const int one_minute = 60;
    public const int one_hour_ts = one_minute * 60;
    public const int one_day_ts = one_hour_ts * 24;

    /// <summary>
    /// Colon gives colon-separated two-digit fields with days in front, Hour folds days into the
    /// hour field, and DateText uses localized unit words.
    /// </summary>
    public enum PaseTSFormat
    {
        Colon = 0,
        DateText = 1,
        Hour = 2,
    }

    //01230
    public static string GetFillZeroNumber(int num, int digit)
    {
        // Prepends one 0 for each digit the decimal text is short of, e.g. (123, 5) gives "00123";
        // text already digit characters or longer is returned unpadded.
        StringBuilder strBuilder = new StringBuilder();
        string numStr = "" + num;
        for (int i = 0; i < digit - numStr.Length; i++)
        {
            strBuilder.Append("0");
        }
        strBuilder.Append(num);

        return strBuilder.ToString();
    }

    public static bool RegexCheck(string text, string reg)
	{
        return Regex.IsMatch(text, reg);
    }

    //-----------------------------------
    public static bool CreateFileWithReplace(string file, string data)
    {
        try
        {
            // Parent folders must exist before CreateText can open the file.
            CreateParentPath(file);

            StreamWriter fileStream;
            FileInfo fileinfo = new FileInfo(GetPersistentFilePath() + file);
            if (!fileinfo.Exists)
            {
                // Both branches call CreateText, which creates a new file or truncates an existing
                // one, so old content is replaced.
                fileStream = fileinfo.CreateText();
            }
            else
            {
                fileStream = fileinfo.CreateText();
            }
            // WriteLine adds a line terminator after data.
            fileStream.WriteLine(data);
            fileStream.Close();
            fileStream.Dispose();
        }
        catch (Exception e)
        {
            Debug.Log("CreateFileWithReplace Err : "+e.ToString());

            return false;
        }
        return true;
    }

    private static void CreateParentPath(string file)
    {
        // Every segment but the last is treated as a folder: for "a/b/c.txt" this creates
        // <persistent>/a and then <persistent>/a/b, and a name with no slash creates nothing.
        string[] strs = file.Split('/');    //分文件名
        StringBuilder sb = new StringBuilder();
        sb.Append(GetPersistentFilePath());
        for (int i = 0;i < strs.Length -1;i++)
        {
            sb.Append(strs[i]);
            string path = sb.ToString();
            //判斷文件夾是否存在,若氣，則建立文件夾
            if (!Directory.Exists(path))
            {
                Debug.Log("***  create directory :" + path + ",directory len:" + path.Length);

                Directory.CreateDirectory(path);                
            }
            sb.Append("/");
        }
    }

    public static bool CreateFileWithReplace(string file, byte[] data)
    {
        try
        {
	        CreateParentPath(file);

            BinaryWriter binWriter;
            // FileMode.Create truncates an existing file, so the bytes fully replace it.
            FileStream fileStream = new FileStream(GetPersistentFilePath() + file, FileMode.Create);
	        binWriter = new BinaryWriter(fileStream);	
            binWriter.Write(data);
            binWriter.Close();
        } catch (Exception e)
        {
            Debug.Log("Create File Err:" + e.ToString());

            return false;
        }

        return true;
    }

	public static byte[] LoadFileBytes(string file)
	{
		return LoadFileBytes(file, false);
	}

	public static byte[] LoadInPacketFileBytes(string file)
	{
		return LoadFileBytes(file, true);
	}

	/// <summary>
	/// Returns the whole file, or null if opening or reading throws.
	/// </summary>
	public static byte[] LoadFileBytes(string file, bool loadInPacket)
	{
		byte[] byteArr = null;
		string filepath = string.Empty;

		if (loadInPacket)
		{
			// The packet path is only logged as unsupported; the same open-and-read code below
			// still runs with it.
			filepath = GetPacketFilePath(file);
            Debug.LogWarning("*** Load File In packet not support yet : " + filepath);
		}
		else
		{
			filepath = GetPersistentFilePath() + file;
		}
		FileStream fileStream = null;

		try 
		{
            fileStream = new FileStream(filepath, FileMode.Open);

            // Files up to 100 KB are read in one call, and larger ones in 100 KB chunks.
            int max_load_size = 1024 * 100; //100k

            long flen = fileStream.Length;
            byteArr = new byte[flen];

            if (flen <= max_load_size)
            {                
                fileStream.Read(byteArr, 0, (int)flen);
            }
            else
            {
                Debug.Log("LoadFileBytes --->>> Max Size file:" + filepath + ", size : " + flen);

                // For a 250,000-byte file this gives 250000/102400+1 = 3 chunks, the last reading
                // 250000-2*102400 = 45,200 bytes; an exact multiple such as 204,800 bytes gives a
                // last chunk of 0 bytes.
                int loadCount = (int)(flen / max_load_size + 1);
                for (int i = 0; i < loadCount; i++)
                {
                    int countTmp = max_load_size;
                    if (i == loadCount - 1)
                    {
                        countTmp = (int)(flen - i * max_load_size);
                    }

                    fileStream.Read(byteArr, i * max_load_size, countTmp);
                }
            }

			fileStream.Close();
			fileStream.Dispose();
			fileStream = null;

		} catch(Exception e) {

			byteArr = null;

			Debug.LogWarning("load File Bytes Err:" + e.ToString());

		} finally {

			// Closes the stream if an exception left it open; after a successful read it is
			// already null.
			if (fileStream != null) {
				fileStream.Close();
			}
		}
        return byteArr;
	}

	/// <summary>
	/// The path is used as given, not relative to the persistent folder; the result is null if the
	/// file cannot be opened, otherwise each line without its terminator.
	/// </summary>
	public static ArrayList LoadTextFileInLocalSys(string file)
	{
		StreamReader sr = null;
		try
		{
			sr = File.OpenText(file);
		}
		catch(Exception e)
		{
			Debug.Log("LoadTextFileInLocalSys:" + e.ToString());
			return null;
		}
		
		string line;
		ArrayList strArray = new ArrayList();
        while ((line = sr.ReadLine()) != null)
        {
        	strArray.Add(line);
        }

        sr.Close();
        sr = null;

        return strArray;
	}

    /// <summary>
    /// For storing small amount of data.
    /// iPhone - /var/mobile/Applications/<app-id>/Documents
    /// Android - /data/data/<bundle-id>/files/
    /// others - <User>/AppDate/LocalLow/<CompanyName>/<ProductName>/
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public static string GetPersistentFilePath()
    {
        return GetPersistentFilePath(string.Empty);
    }

    public static string GetPersistentFilePath(string file)
    {
        // Always puts a slash after persistentDataPath, so callers append relative names directly;
        // the parameterless overload yields the folder with a trailing slash.
        return Application.persistentDataPath+"/" + file;
    }

	public static string GetPersistentFilePathForWWW(string file)
	{
		return "file://" + GetPersistentFilePath(file);
	}

    public static string GetPacketFilePath(string filePath)
    {
		// Builds a jar:file URL into the assets/assetbundles folder inside the application archive
		// at Application.dataPath.
		string streamPath = "jar:file://" + Application.dataPath + "!/assets/";
        return streamPath + "assetbundles/" + filePath;
    }








	//progrom num for client UI to show, it's start from 0
	public static int sGetProgramNumForShow(int programNum)
	{
		// Converts a 0-based number to the 1-based one shown in the UI, e.g. 0 shows as 1.
		return programNum + 1;
	}

    /// <summary>
    /// random quad for orgSeq
    /// </summary>
    /// <param name="orgSeq"></param>
    /// <returns></returns>
    public static int[] sGenRandomSeq(int[] orgSeq)
    {
        // Draws a fresh seed on each call, so orders differ between calls; pass a seed to the
        // other overload for a repeatable order.
        return sGenRandomSeq(orgSeq, UnityEngine.Random.Range(0, int.MaxValue));
    }

    public static int[] sGenRandomSeq(int[] orgSeq, long seed)
    {
        // The input array is copied first and left unchanged.
        int orgLength = orgSeq.Length;
        int[] tempSeq = new int[orgLength];
        //copy old Seq
        for (int i = 0; i < orgLength; i++)
        {
            tempSeq[i] = orgSeq[i];
        }
        KRandom rand = new KRandom(seed);
        for (int i = 0; i < orgLength; i++)
        {
            // Each position is swapped with a random index in 0..length-1; with length 4,
            // GetRandForLen(0, 4) yields 0 to 3. An empty array returns an empty copy.
            int randomIndex = rand.GetRandForLen(0, orgLength);

            //Exchange orgSeq[i <-> randomIndex]
            int temp = tempSeq[i];
            tempSeq[i] = tempSeq[randomIndex];
            tempSeq[randomIndex] = temp;
        }

        return tempSeq;
    }

    //////////////////////
    
	public static Vector3 sPlusVector(Vector3 org, float x, float y, float z)
	{
        // Vector3 is a struct, so these helpers change and return a copy while org stays
        // unchanged.
        Vector3 outRet = org;
        outRet.x += x;
        outRet.y += y;
        outRet.z += z;
		return outRet;
	}

	public static Vector3 sResetVectorX(Vector3 org, float x)
	{
		return sResetVector(org, x, org.y, org.z);
	}

    public static Vector3 sResetVectorY(Vector3 org, float y)
	{
		return sResetVector(org, org.x, y, org.z);
	}

    public static Vector3 sResetVectorZ(Vector3 org, float z)
	{
		return sResetVector(org, org.x, org.y, z);
	}
	public static Vector3 sResetVector(Vector3 org, float x, float y)
	{
		return sResetVector(org, x, y, org.z);
	}

	public static Vector3 sResetVector(Vector3 org, float x, float y, float z)
	{
		Vector3 outRet = org;
		outRet.x = x;
		outRet.y = y;
		outRet.z = z;

		return outRet;
	}

	public static Vector3 sFlipX(Vector3 org)
	{
		Vector3 outRet = org;
		outRet.x = -org.x;

		return outRet;
	}


	//必须是perfect pixel ,否则没法用localScale进行放大缩小
	public static UISprite sCreateUISprite(Transform parent, UIAtlas atlas, string sprName, int depth)
	{
		// The node sits at the parent's origin with unit scale on the GameUI layer before the
		// sprite is added.
		GameObject node = sCreateNewGameObject(parent);
		
		node.AddComponent<UISprite>();
		UISprite sprite = node.GetComponent<UISprite>();
		
		sprite.atlas = atlas;
		sprite.spriteName = sprName;
		sprite.MakePixelPerfect();
        sprite.depth = depth;
		return sprite;
	}

	public static GameObject sCreateNewGameObject(Transform parent)
	{
		return sCreateNewGameObject(parent, "GameUI");
	}

	public static GameObject sCreateNewGameObject(Transform parent, string layer)
	{
        //depth 顯示區分
        GameObject newObj = new GameObject();
        newObj.layer = LayerMask.NameToLayer(layer);

        Transform tfObj = newObj.transform;
		// Setting parent keeps the world transform, so local position and scale are reset
		// afterwards to place the object at the parent's origin with scale 1.
		tfObj.parent = parent;
		tfObj.localPosition = Vector3.zero;
		tfObj.localScale = Vector3.one;

		return newObj;
	}




    // -------------------------------
    //t is seconds
    public static string sParseTimeSeconds(int t, PaseTSFormat type)
    {
        // Negative input returns "0" rather than formatted text.
        if (t < 0)
        {
            return "0";
        }

        StringBuilder outData = new StringBuilder();

        // For t = 90061: day 1, hour 1, minute 1, second 1. Colon gives "01:01:01:01", Hour folds
        // the day in and gives "25:01:01", and DateText gives each 1 followed by the localized
        // day, hour, minute and second words.
        int day = t / (one_hour_ts * 24);
        int hour = t % one_day_ts / one_hour_ts;
        int minute = t % one_day_ts % one_hour_ts / one_minute;
        int second = t % one_minute;

        if (day > 0)
        {
            if (type == PaseTSFormat.Colon)
            {
                // Days are padded to two digits only in Colon format; 10 or more days print as is.
                if (day < 10)
                {
                    outData.Append("0").Append(day);

                }
                else
                {
                    outData.Append(day);
                }
            }
            else if (type == PaseTSFormat.Hour)
            {
                hour += 24 * day;
            }
            else
            {
                outData.Append(day).Append(KMulLanguage.sGetText("S_DAY"));
            }
        }
        //hour
        if (type == PaseTSFormat.Colon)
        {
            if (day > 0)
            {
                outData.Append(":");
            }

            if (hour == 0)
            {
                outData.Append("00");
            }
            else if (hour > 0 && hour < 10)
            {
                outData.Append(0).Append(hour);
            }
            else
            {
                outData.Append(hour);
            }
        }
        else if (type == PaseTSFormat.Hour)
        {
            if (hour == 0)
            {
                outData.Append("00");
            }
            else if (hour > 0 && hour < 10)
            {
                outData.Append(0).Append(hour);
            }
            else
            {
                outData.Append(hour);
            }
        }
        else
        {
            // DateText omits zero hours and minutes but always shows seconds, so t=3600 gives "1"
            // with the hour word and then "0" with the second word.
            if (hour > 0)
            {
                outData.Append(hour).Append(KMulLanguage.sGetText("S_HOUR"));
            }


        }

        if (type == PaseTSFormat.Colon || type == PaseTSFormat.Hour)
        {
            outData.Append(":");
            if (minute == 0)
            {
                outData.Append("00");
            }
            else if (minute > 0 && minute < 10)
            {
                outData.Append(0).Append(minute);
            }
            else
            {
                outData.Append(minute);
            }
        }
        else
        {
            if (minute > 0)
            {
                outData.Append(minute).Append(KMulLanguage.sGetText("S_MINUTE"));
            }
        }



        if (type == PaseTSFormat.Colon || type == PaseTSFormat.Hour)
        {
            outData.Append(":");
            if (second == 0)
            {
                outData.Append("00");
            }
            else if (second > 0 && second < 10)
            {
                outData.Append(0).Append(second);
            }
            else
            {
                outData.Append(second);
            }
        }
        else
        {
            outData.Append(second).Append(KMulLanguage.sGetText("S_SECOND"));
        }

        return outData.ToString();
    }






    public static float sGetTextWidth(UILabel label)
    {
        // Uses the label's x scale as the font size multiplier.
        return sGetTextWidth(label.font, label.text, label.gameObject.transform.localScale.x);
    }

    /** for ngui char_width size is fontsize **/
    public static float sGetTextWidth(UIFont font, string text, float fontSize)
    {
        // The printed width, with encoding on and no symbols, is multiplied by fontSize.
        return font.CalculatePrintedSize(text, true , UIFont.SymbolStyle.None).x * fontSize;
    }

    /// <summary>
    /// Small seeded generator: the same seed always gives the same sequence, which sGenRandomSeq
    /// relies on for repeatable shuffles.
    /// </summary>
    public class KRandom
    {
        private long seed;

        public KRandom(long seed)
        {
            this.seed = seed;
        }

        public long GetSeed()
        {
            return seed;
        }

        /// <summary>
        ///  Initialize a random value between 0-(limit-1)
        /// </summary>
        /// <param name="limit"></param>
        /// <returns></returns>
        public int GetRand(int limit)
        {
            // Linear congruential step; the shift and mask keep the seed within 0..2^31-1, and the
            // seed advances even when limit is 0.
            seed = (((seed * 214013L + 2531011L) >> 16) & 2147483647L);
            if (limit == 0)
            {
                return 0;
            }
            return (int)(seed % limit);
        }

        //get random (start <= x <= end)
        public int GetRand(int start, int end)
        {
            int value_tmp = GetRand(int.MaxValue);

            if (value_tmp < 0 )
            {
                value_tmp = -value_tmp;
            }

            // Inclusive range: for start 2 and end 5 the value is taken mod 4 and shifted by 2,
            // giving 2 to 5.
            return (value_tmp % (end - start + 1) + start);
        }

        //get random from array len:  start <= x <= end - 1
        public int GetRandForLen(int start, int end)
        {
            // Exclusive end for array indexes: (0, len) gives 0..len-1.
            return GetRand(start, end - 1);
        }
    }

    public static GameObject sPickObject(Vector2 screenPos)
    {
        if (UICamera.mainCamera == null)
        {
            return null;
        }

        // Physics.Raycast reports the nearest collider along the ray from UICamera.mainCamera; no
        // camera or no hit returns null.
        Ray ray = UICamera.mainCamera.ScreenPointToRay(screenPos);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            return hit.collider.gameObject;
        }
        return null;
    }

    public static void sSetNGUI_WidgetSelect(bool select, GameObject obj)
    {
        // GetComponentsInChildren includes widgets on obj itself; selected widgets turn white and
        // the others 50% grey, both fully opaque.
        UIWidget[] widgetAry = obj.GetComponentsInChildren<UIWidget>();

        for (int i = 0; i < widgetAry.Length; i++)
        {
            if (select)
            {
                widgetAry[i].color = new Color(1, 1, 1, 1);
            }
            else
            {
                widgetAry[i].color = new Color(0.5f, 0.5f, 0.5f, 1f);
            }
        }


    }
}
