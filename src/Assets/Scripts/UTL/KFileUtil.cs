/*
 * File-system helpers: suffix extraction, a recursive search by suffix, a recursive directory
 * copy, and plain text writing. The copy skips any file or folder whose name contains ".svn", and
 * optionally any file with one given suffix. sCopyDirectory uses DirectoryName to get the last
 * path segment. It calls itself for each subfolder, always with includeParent true, so that each
 * subfolder is recreated by name under the target.
 */
using System;
using System.Collections.Generic;

using System.IO;
using UnityEngine;

public class KFileUtil
{
    //得到文件的后缀名
    public static string sGetFileSuffix(string filePath)
    {
        // Takes everything after the last dot; with no dot, LastIndexOf is -1, so the whole string
        // comes back. E.g. "a.b.txt" gives "txt".
        return filePath.Substring(filePath.LastIndexOf(".") + 1, filePath.Length - filePath.LastIndexOf(".") - 1);
    }

    //取得指定路径下所有指定后缀名的文件（包括所有子文件夹）
    public static List<FileInfo> sGetFilesBySuffix(string path, string suffix)
    {
        List<FileInfo> re = new List<FileInfo>();
        DirectoryInfo TheFolder = new DirectoryInfo(path);

        //遍历文件  
        FileInfo[] allFiles = TheFolder.GetFiles("*", SearchOption.AllDirectories);
        int num = 0;
        for (int i = 0, l = allFiles.Length; i < l; i++)
        {
            // The suffix is cut from the FileInfo's string form and must equal suffix exactly,
            // case included and without the dot, e.g. "txt".
            string dataName = "" + allFiles[i];
            String middleName = dataName.Substring(dataName.LastIndexOf(".") + 1, dataName.Length - dataName.LastIndexOf(".") - 1);//文本值
            if (suffix.CompareTo(middleName) == 0)
            {
                // A new FileInfo is built from that string rather than reusing the enumerated one.
                re.Add(new FileInfo(dataName));
                Debug.Log(dataName);
                num++;
            }
        }
        Debug.Log("K FIle Util Get File Num : " + num);
        return re;
    }

    //为拷贝目录作准备：把某个路径下的文件和子文件夹放到指定的文件夹中
    //includeParent=false,把DirectoryPath目录，拷贝到DirAddress目录中。 
    //includeParent=TRUE，把DirectoryPath的父目录，拷贝到DirAddress目录中
    public static void sCopyDirectory(string DirectoryPath, string DirAddress, bool includeParent,string not_include_file_suffix)
    {
        // The last segment after '/', e.g. "a/b/Data" gives "Data"; it is used only when
        // includeParent is true, to name the folder made under DirAddress.
        string DirectoryPath_LocalName = DirectoryPath.Substring(DirectoryName(DirectoryPath));
        //===1.找到DirectoryPath目录以下的所有文件(包括文件夹中的文件)
        DirectoryInfo theFoldersPath = new DirectoryInfo(DirectoryPath);
        // Only direct children are listed here; deeper levels are reached by the recursion below.
        FileInfo[] files = theFoldersPath.GetFiles();
        DirectoryInfo[] dirs = theFoldersPath.GetDirectories();



        //不拷贝父文件夹
        if (!includeParent)
        {
            //===2.检查DirAddress路径，如果不存在就创建这个路径
            if (Directory.Exists(DirAddress))
            {
                if (!DirAddress.Contains(".svn"))
                {
                    // An existing target is wiped with all its contents and recreated, so anything
                    // already there is lost. A target path containing ".svn" is neither wiped nor
                    // created.
                    Directory.Delete(DirAddress, true);
                    Directory.CreateDirectory(DirAddress);
                }
            }
            else
            {
                if (!DirAddress.Contains(".svn"))
                    Directory.CreateDirectory(DirAddress);
            }

            //===3.将DirectoryPath下的所有文件，放到DirAddress中
            foreach (FileInfo file in files)
            {
                if (!file.Name.Contains(".svn"))
                {
                    // A file whose suffix matches not_include_file_suffix, with both sides
                    // lowercased, is skipped; a null suffix skips none.
                    if (not_include_file_suffix != null && KFileUtil.sGetFileSuffix(file.Name).ToLower().CompareTo(not_include_file_suffix.ToLower()) == 0)
                        continue;
                    // Copies overwrite files of the same name.
                    File.Copy(DirectoryPath + "/" + file.Name, DirAddress + "/" + file.Name, true);
                }
            }


            //===4.以递归的方式来找到每一个子文件夹
            foreach (DirectoryInfo dir in dirs)
            {
                if (!dir.Name.Contains(".svn"))
                {
                    // Subfolders go through the includeParent branch, so each lands in DirAddress
                    // under its own name.
                    sCopyDirectory(DirectoryPath + "/" + dir.Name, DirAddress, true, not_include_file_suffix);
                }
            }
        }
        //拷贝父文件夹
        else
        {

            //===2.检查DirAddress路径，如果不存在就创建这个路径
            if (Directory.Exists(DirAddress + "/" + DirectoryPath_LocalName))
            {
                if (!DirAddress.Contains(".svn"))
                {
                    // Here only DirAddress/<folder name> is wiped and recreated, not DirAddress
                    // itself.
                    Directory.Delete(DirAddress + "/" + DirectoryPath_LocalName, true);
                    Directory.CreateDirectory(DirAddress + "/" + DirectoryPath_LocalName);
                }
            }
            else
            {
                if (!DirAddress.Contains(".svn"))
                    Directory.CreateDirectory(DirAddress + "/" + DirectoryPath_LocalName);
            }

            //===3.将DirectoryPath下的所有文件，放到DirAddress中
            foreach (FileInfo file in files)
            {
                if (!file.Name.Contains(".svn"))
                {
                    // In this branch the suffix is compared as written, so case matters.
                    if (not_include_file_suffix != null && KFileUtil.sGetFileSuffix(file.Name).CompareTo(not_include_file_suffix) == 0)
                        continue;
                    File.Copy(DirectoryPath + "/" + file.Name, DirAddress + "/" + DirectoryPath_LocalName + "/" + file.Name, true);
                }
            }


            //===4.以递归的方式来找到每一个子文件夹
            foreach (DirectoryInfo dir in dirs)
            {
                if (!dir.Name.Contains(".svn"))
                {
                    // Recursing with the new folder as the target builds the tree one level deeper
                    // on each call.
                    sCopyDirectory(DirectoryPath + "/" + dir.Name, DirAddress + "/" + DirectoryPath_LocalName, true, not_include_file_suffix);
                }
            }

        }
    }

    //找到DirectoryPath中路径的最后一个"/"位置
    //即从gameDataPath=E:/K_Shared/GameData/Project_KGame_2.4_Android/Data/KGameData        找到  KGameData
    public static int DirectoryName(string DirectoryPath)
    {
        int directoryStart = 0;
        directoryStart = DirectoryPath.LastIndexOf("/");
        // Returns the index just past the last '/', or 0 when there is none, so Substring keeps
        // the whole path. Backslashes are not treated as separators.
        return directoryStart + 1;
    }

    //写一个txt文件
    public static void sWriteTextFile(string outputFile, string tmpStr)
    {
        // FileMode.Create replaces any existing file.
        FileStream fs = new FileStream(outputFile, FileMode.Create);   //创建一个IO流。 
        StreamWriter sw = new StreamWriter(fs);   //用来写信息的输出流
        sw.Write(tmpStr);
        // Closing the writer flushes buffered text to the file.
        sw.Close();
        fs.Close();
        //写文件到指定位置
    }
}
