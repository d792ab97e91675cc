using System.Collections.Generic;
using Core.API;
using TMPro;

namespace Evo.PlaySpace
{
    /// <summary>
    /// The game's history: one line per event, restored from a saved history when a game is
    /// resumed. History gives the lines back for saving.
    /// </summary>
    public class GameHistoryLog : EvoBehavior
    {
        public TextMeshProUGUI LogText;

        private readonly List<string> _lines = new List<string>();

        public string History
        {
            get { return string.Join("\n", _lines); }
        }

        public void InitializeLog(List<PlayerState> players, string historySave)
        {
            _lines.Clear();
            if (!string.IsNullOrEmpty(historySave))
            {
                _lines.AddRange(historySave.Split('\n'));
            }
            LogText.text = History;
        }

        public void AddEntry(string entry)
        {
            _lines.Add(entry);
            LogText.text = History;
        }
    }
}
