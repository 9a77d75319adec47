// Stand-in for TextMeshPro's TMPro: text, dropdown and input field, with the members the game uses.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class TMP_Dropdown : Selectable
    {
        /// <summary>
        /// Only stores the value; TextMeshPro clamps it to the options and raises onValueChanged.
        /// </summary>
        public int value { get; set; }
        public List<OptionData> options { get; } = new List<OptionData>();

        public void ClearOptions() => options.Clear();

        public void AddOptions(List<string> newOptions)
        {
            foreach (var option in newOptions) options.Add(new OptionData { text = option });
        }

        public class OptionData
        {
            public string text;
        }
    }

    public class TMP_InputField : Selectable
    {
        public string text { get; set; } = "";
    }
}
