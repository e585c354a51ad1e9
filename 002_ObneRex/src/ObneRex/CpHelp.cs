using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace ObneRex
{
    /// <summary>
    /// Apertura della guida in linea (.chm) su un argomento
    /// </summary>
    public class CpHelp
    {
        private readonly Control m_Parent;

        public CpHelp(Control parent)
        {
            m_Parent = parent;
        }

        /// <summary>
        /// Mostra l'argomento della guida; il file e' cercato accanto all'eseguibile. Ritorna -1 se il file non esiste
        /// </summary>
        public int ShowHelp(string file, string topic)
        {
            string path = Path.IsPathRooted(file) ? file : Path.Combine(Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location), file);
            if (!File.Exists(path))
                return -1;
            Help.ShowHelp(m_Parent, path, HelpNavigator.TopicId, topic);
            return 0;
        }
    }
}
