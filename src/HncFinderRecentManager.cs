/*
 * Persists the finder's settings through the inherited settings store, all under the category
 * named by the app name and the section DocFinderInfos. Each kind of value has its own item: the
 * app version, the indexed folder list, the search keywords, and one column-visibility item per
 * result tab. Writers clear the item and re-add every entry, so each call replaces the stored list
 * rather than appending. Readers return null when the item has no elements.
 */
using System;
using System.Collections.Generic;

using Hnc.Controls;
using Hnc.Controls.Manager;

namespace HncFinder
{
    class HncFinderRecentManager : RecentManager
    {
        #region Get&Set 함수
        // AppVersion
        public string GetFinderAppVersion()
        {
            // Returns null when nothing is stored; CheckIndexedFolder treats that as version
            // 0.0.0.0.
            string category = PathManager.AppName;

            // 카테고리 이름 : DocFinderInfos
            string section = "DocFinderInfos";

            // 세션 이름 : AppInfo
            string item = "AppInfo";

            // elemet : Version
            string element = "Version";

            int count = IniManager.GetElementCount(category, section, item);

            // data가 없을경우
            if (count == 0)
            {
                return null;
            }

            else
            {
                return XmlToData(IniManager.GetElement(category, section, item), element);
            }
        }

        // Appversion 저장
        public void SetFinderAppVersion(string appVersion)
        {
            // A null or empty version is ignored and the stored value stays; otherwise the old
            // entry is cleared so only one version is kept.
            if (string.IsNullOrEmpty(appVersion))
                return;

            string category = PathManager.AppName;

            string section = "DocFinderInfos";
            string item = "AppInfo";
            string element = "Version";

            // AppInfos Clear
            IniManager.Clear(category, section, item);

            string data = DataToXml(item, element, appVersion);    // 데이터 추가
            IniManager.AddData(category, section, data);
        }

        // Indexed folder 추가
        public void AddIndexedFolderDir(string folderDir)
        {
            // Moves the folder to the front, so the list stays most recent first: stored [A, B]
            // plus B becomes [B, A], and a new C then gives [C, B, A].
            if (string.IsNullOrEmpty(folderDir))
                return;

            string category = PathManager.AppName;

            string section = "DocFinderInfos";
            string item = "IndexInfo";
            string element = "IndexedFolderDir";

            List<string> pathList = GetIndexedFolderDirList();

            // 리스트가 없을 경우 새로 생성
            if (pathList == null)
            {
                pathList = new List<string>();
            }

            // 리스트안에 이미 폴더가 추가되어 있는 경우 리스트에서 제외
            else
            {
                for (int i = 0; i < pathList.Count; ++i)
                {
                    if (pathList[i] == folderDir)
                        pathList.RemoveAt(i);
                }
            }

            pathList.Insert(0, folderDir);  // 폴더 리스트에 추가

            // 저장
            IniManager.Clear(category, section, item);
            // The whole list is rewritten after clearing, with the added folder at index 0.
            for (int i = 0; i < pathList.Count; ++i)
            {
                string data = DataToXml(item, element, pathList[i]);    // 데이터 추가
                IniManager.AddData(category, section, data);
            }

        }

        // Indexed folder 삭제
        public void DeleteIndexedFolderDir(string path)
        {
            // Rewrites the stored list without the given folder; when nothing was stored, the item
            // is still cleared and left empty.
            if (string.IsNullOrEmpty(path))
                return;

            string category = PathManager.AppName;

            string section = "DocFinderInfos";
            string item = "IndexInfo";
            string element = "IndexedFolderDir";

            List<string> pathList = GetIndexedFolderDirList();

            // 리스트가 없을 경우 새로 생성
            if (pathList == null)
            {
                pathList = new List<string>();
            }

            // 리스트안에 폴더가 있는 경우 리스트에서 제외
            else
            {
                for (int i = 0; i < pathList.Count; ++i)
                {
                    if (pathList[i] == path)
                        pathList.RemoveAt(i);
                }
            }

            // 저장
            IniManager.Clear(category, section, item);
            for (int i = 0; i < pathList.Count; ++i)
            {
                string data = DataToXml(item, element, pathList[i]);    // 데이터 추가
                IniManager.AddData(category, section, data);
            }
        }

        // Indexed folder List 가져옴
        public List<string> GetIndexedFolderDirList()
        {
            string category = PathManager.AppName;

            // 카테고리 이름 : DocFinderInfos
            string section = "DocFinderInfos";

            // 세션 이름 : IndexInfo
            string item = "IndexInfo";

            // 엘리먼트 이름 : IndexedFolderDir
            string element = "IndexedFolderDir";

            // Reads each element by position and drops empty values, so the list can be shorter
            // than the stored count.
            int count = IniManager.GetElementCount(category, section, item);

            // data가 없을경우
            if (count == 0)
            {
                return null;
            }

            else
            {
                List<string> pathList = new List<string>();
                for (int i = 0; i < count; ++i)
                {
                    string path = XmlToData(IniManager.GetElement(category, section, item, i), element);
                    if (string.IsNullOrEmpty(path) == false)
                        pathList.Add(path);
                }
                return pathList;
            }
        }

        // 검색키워드 불러옴
        public List<string> GetSearchKeywordList()
        {
            string category = PathManager.AppName;

            // 카테고리 이름 : DocFinderInfos
            string section = "DocFinderInfos";

            // 세션 이름 : SearchInfo
            string item = "SearchInfo";

            // 엘리먼트 이름 : Keyword
            string element = "Keyword";

            // Returns null, not an empty list, when no keyword is stored, so callers must check
            // before iterating.
            int count = IniManager.GetElementCount(category, section, item);

            // data가 없을경우
            if (count == 0)
            {
                return null;
            }

            else
            {
                List<string> keywordList = new List<string>();
                for (int i = 0; i < count; ++i)
                {
                    string keyword = XmlToData(IniManager.GetElement(category, section, item, i), element);
                    if (string.IsNullOrEmpty(keyword) == false)
                        keywordList.Add(keyword);
                }
                return keywordList;
            }
        }

        // 검색어를 최근 목록에 저장
        public void SetSearchKeywordList(List<string> keywordList)
        {
            // A null list leaves the stored keywords as they are, while an empty list clears them
            // all.
            if (keywordList == null)
                return;

            string category = PathManager.AppName;

            // 카테고리 이름 : DocFinderInfos
            string section = "DocFinderInfos";

            // 세션 이름 : SearchInfo
            string item = "SearchInfo";

            // 엘리먼트 이름 : Keyword
            string element = "Keyword";

            // 저장
            IniManager.Clear(category, section, item);
            for (int i = 0; i < keywordList.Count; ++i)
            {
                string data = DataToXml(item, element, keywordList[i]);    // 데이터 추가
                IniManager.AddData(category, section, data);
            }

        }

        // 항목 보여주기 해당 정보 가져옴
        public List<string> GetHeaderVisibilityList(int tabType)
        {
            // tabType indexes the four items in order (total, document, file, folder), so a value
            // outside 0 to 3 throws. Columns follow the six element names, and by default only
            // name, date and path are shown.
            string category = PathManager.AppName;

            // 섹션 이름 : DocFinderInfos
            string section = "DocFinderInfos";

            // item name : HeaderInfos
            string[] item = { "ToTalHeaderInfo", "DocHeaderInfo", "FileHeaderInfo", "FolderHeaderInfo" };
            string[] element = { "name", "size", "type", "date", "author", "path" };
            string item_tabType = item[tabType];

            string[] initValue = { "true", "false", "false", "true", "false", "true" };

            // 아이템이 없으면 기본값 생성
            int count = IniManager.GetElementCount(category, section, item_tabType);
            // A missing item is created with the defaults; an item holding more than one element
            // is also reset to them before reading.
            if (count == 0)
            {
                IniManager.SetData(category, section, item_tabType, element, initValue);
            }

            if (count > 1)
            {
                IniManager.SetData(category, section, item_tabType, element, initValue);
            }

            // The returned strings are in element order, one per column.
            return XmlToData(IniManager.GetElement(category, section, item_tabType), element);
        }

        // 항목 보여주가 정보 저장
        public void SetHeaderVisibilityList(int tabType, List<string> headerInfo)
        {
            if (headerInfo == null)
                return;

            string category = PathManager.AppName;

            // 섹션 이름 : DocFinderInfos
            string section = "DocFinderInfos";

            // item name : HeaderInfos
            string[] item = { "ToTalHeaderInfo", "DocHeaderInfo", "FileHeaderInfo", "FolderHeaderInfo" };
            string[] element = { "name", "size", "type", "date", "author", "path" };

            // Anything other than exactly six values, one per column in element order, is ignored
            // and the stored values stay.
            if (headerInfo.Count != element.Length)
                return;

            // 초기화
            IniManager.Clear(category, section, item[tabType]);

            // 엘리먼트 값 추가
            for (int i = 0; i < headerInfo.Count; ++i)
            {
                // Each value is written under its column name after the item is cleared, giving
                // the single six-value element that GetHeaderVisibilityList reads back.
                IniManager.SetValue(category, section, item[tabType], element[i], headerInfo[i]);
            }
        }

        #endregion // Get&Set 함수
    }
}
