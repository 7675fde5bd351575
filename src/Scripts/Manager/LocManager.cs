/*
 * Loads the localization index and each language's text table at startup, then returns text for an
 * id in the language chosen from the device's system language. The index maps each language id to
 * a table name, and every table is loaded through GameRes with its item list kept per language.
 */
using System.Collections.Generic;
using UnityEngine;
using LMGame;

public class LocManager : LMMonoSignleton<LocManager>
{
    private string mPath = "Export/";
    private Dictionary<enLocalization, string> mLocDic = new Dictionary<enLocalization, string>();
    private Dictionary<enLocalization, List<LanguageItem>> mLanguageDic = new Dictionary<enLocalization, List<LanguageItem>>();

    public void Initlize()
    {
        // Tables are read from Resources under the Export/ folder.
        LMMonoSignleton<GameRes>.GetInstance().LoadData<Localization, LocalizationItem>(mPath + "Localization");

        List<LocalizationItem> listItem = LMMonoSignleton<GameRes>.GetInstance()
            .GetData<LocalizationItem>();
        if (null != listItem)
        {
            for (int i = 0; i < listItem.Count; i++)
            {
                this.mLocDic[(enLocalization)listItem[i].mID] = listItem[i].mLanguage;
                // Loading without merging replaces the stored LanguageItem list, so reading it
                // right after gives only this language's items; the load and the read must stay in
                // this order.
                LMMonoSignleton<GameRes>.GetInstance().LoadData<Language, LanguageItem>(mPath + listItem[i].mLanguage,
                    false);
                List<LanguageItem> listLanguageItem = LMMonoSignleton<GameRes>.GetInstance()
                    .GetData<LanguageItem>();
                if (null != listLanguageItem)
                {
                    this.mLanguageDic[(enLocalization)listItem[i].mID] = listLanguageItem;
                }
            }
        }
    }
    /// <summary>
    /// 获取文本
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public string GetText(enLanguage type)
    {
        string strText = null;
        enLocalization enLanguageAB = GetLanguageAB(Application.systemLanguage);
        // Returns null when the chosen language has no table or no item has this id; the search is
        // linear.
        if (this.mLanguageDic.ContainsKey(enLanguageAB))
        {
            List<LanguageItem> listLan = this.mLanguageDic[enLanguageAB];
            if (null != listLan)
            {
                for (int i = 0; i < listLan.Count; i++)
                {
                    if (listLan[i].mID == (int)type)
                    {
                        strText = listLan[i].mValue;
                        break;
                    }
                }
            }
        }

        return strText;
    }

    public static enLocalization GetLanguageAB(SystemLanguage language)
    {
        // Every Chinese variant maps to KEY_CN, and any other language falls back to KEY_EN.
        switch (language)
        {
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    return enLocalization.KEY_CN;
            default:
                return enLocalization.KEY_EN;
        }
    }
}
