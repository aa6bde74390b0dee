// The recommended apps list (recommend-apps.json), read with JsonUtility.
using System;
using System.Collections.Generic;

namespace RecommendApp {
    [Serializable]
    public class RecommendInfo {
        /// <summary>
        /// The field names match the JSON keys exactly, because JsonUtility maps public fields by
        /// name. Renaming a field stops that key from loading.
        /// </summary>
        public List<AppInfo> app_info;

        [Serializable]
        public class AppInfo {
            public string id;
            public string title;
            public string sub_title_text;
            public string icon_url_text;
            public string store_url_text;
        }
    }
}
