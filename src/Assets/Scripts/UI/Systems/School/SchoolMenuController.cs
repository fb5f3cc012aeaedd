/*
 * Localises the school menu's title, board text and class tab labels on top of the base menu
 * behaviour. Each tab is labelled from one template string with its position number filled in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class SchoolMenuController : MenuController
{
    [SerializeField]
    private Text titleTxt;
    
    [SerializeField]
    private Text boardTxt;

    [SerializeField]
    private List<ClassTab> classesTabList;

    /// <summary>
    /// Serializable, so the tab list can be filled in the inspector; each tab pairs the label shown
    /// normally with the one shown while selected.
    /// </summary>
    [Serializable]
    public class ClassTab
    {
        [SerializeField]
        private Text normalTab;
        [SerializeField]
        private Text selectedTab;

        public string NormalTab
        {
            get
            {
                return this.normalTab.text;
            }
            set
            {
                this.normalTab.text = value;
            }

        }

        public string SelectedTab
        {
            get
            {
                return this.selectedTab.text;
            }
            set
            {
                this.selectedTab.text = value;
            }
        }
    }

    public override void OnLanguageChanged()
    {
        base.OnLanguageChanged();
		
		Lang lang = LanguageManager.Instance.GetLang();
        this.titleTxt.text = lang.getString("School_Title");
        this.boardTxt.text = lang.getString("School_Board");
        // Tabs are numbered from their list position with two digits, so index 0 replaces "@1"
        // with "01" and index 11 with "12"; the normal and selected labels always get the same
        // text.
        for (int i = 0; i < classesTabList.Count; i++)
        {
            ClassTab tab = this.classesTabList[i];
            tab.NormalTab = lang.getString("School_Class").Replace("@1", (i + 1).ToString("00"));
            tab.SelectedTab = lang.getString("School_Class").Replace("@1", (i + 1).ToString("00"));
        }
    }
}
