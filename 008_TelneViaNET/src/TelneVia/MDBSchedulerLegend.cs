/*
 * Holds one scheduler legend entry: field name, value, colors, legend type, user id and external
 * text. All of these are set once by the constructor and only read afterwards. ParseExternalQuery
 * turns the external text into a string for one data row. Each #name# token is replaced by that
 * row's value for the named column, formatted by the application's DbProvider.ValidateValue
 * against the class column. Text without any # comes back unchanged.
 */
using System;
using System.Linq;

namespace TelneVia
{
    public class MDBSchedulerLegend
    {
        /// <summary>
        /// Can be null when the legend was kept only for its external text and its field name is
        /// not a column of the class.
        /// </summary>
        private MDBColumn m_cColumn;
        private string m_sTextColor = string.Empty;
        private string m_sBgColor = string.Empty;
        private string m_sNomeCampo = string.Empty;
        private string m_sValoreCampo = string.Empty;
        private ESchedulerLegendType m_sType = ESchedulerLegendType.Container;
        private int m_iUserID = 0;
        private string m_sOrigine_Valori_External = string.Empty;

        public MDBColumn Column
        {
            get { return m_cColumn; }
        }

        public string NomeCampo
        {
            get { return m_sNomeCampo; }
        }

        public string ValoreCampo
        {
            get { return m_sValoreCampo; }
        }

        public string TextColor
        {
            get { return m_sTextColor; }
        }

        public string BgColor
        {
            get { return m_sBgColor; }
        }

        public int UserID
        {
            get { return this.m_iUserID; }
        }

        public ESchedulerLegendType Type
        {
            get { return m_sType; }
        }

        public string Origine_Valori_External
        {
            get { return m_sOrigine_Valori_External; }
        }

        public MDBSchedulerLegend(MDBColumn p_Column, string p_NomeCampo, string p_ValoreCampo, string p_TextColor, string p_BgColor, ESchedulerLegendType p_Type, int p_UserID, string p_Origine_Valori_External)
        {
            this.m_cColumn = p_Column;
            this.m_sNomeCampo = p_NomeCampo;
            this.m_sValoreCampo = p_ValoreCampo;
            this.m_sTextColor = p_TextColor;
            this.m_sBgColor = p_BgColor;
            this.m_sType = p_Type;
            this.m_iUserID = p_UserID;
            this.m_sOrigine_Valori_External = p_Origine_Valori_External;
        }

        public string ParseExternalQuery(MDBDataRow p_Row)
        {
            if (Origine_Valori_External.Contains("#"))
            {
                return Replace_Values(p_Row, Origine_Valori_External);
            }

            return Origine_Valori_External;
        }

        /// <summary>
        /// Copies the text one character at a time. For input a#X#b, index 1 finds the tail X#b,
        /// whose closing # at position 1 gives the name X. X's value is appended, i jumps to 3 and
        /// the loop resumes at b.
        /// </summary>
        private string Replace_Values(MDBDataRow p_DataRow, string p_TextToParse)
        {
            string l_ret = string.Empty;
            string currentCampo = string.Empty;
            int fine = 0;

            for (int i = 0; i <= p_TextToParse.Length - 1; i++)
            {
                if (p_TextToParse[i].ToString().Equals("#"))
                {
                    string l_tailString = p_TextToParse.Substring(i + 1, p_TextToParse.Length - i - 1);
                    fine = l_tailString.IndexOf("#");
                    if (fine < 0)
                    {
                        // An opening # with no closing # is copied as written together with
                        // everything after it, and the scan ends.
                        l_ret += p_TextToParse.Substring(i);
                        break;
                    }
                    currentCampo = l_tailString.Substring(0, fine);

                    try
                    {
                        l_ret += p_DataRow.Application.DbProvider.ValidateValue(p_DataRow[currentCampo], p_DataRow.Class.GetColumns()[currentCampo]);
                    }
                    catch (Exception)
                    {
                        // If looking up or formatting the value throws, the token is kept as
                        // written, so the output still shows which name was not resolved.
                        l_ret += "#" + currentCampo + "#";
                    }

                    // Skips the name and its closing #; the loop's i++ then moves to the character
                    // after them.
                    i = i + currentCampo.Length + 1;
                }
                else
                {
                    l_ret += p_TextToParse[i].ToString();
                }
            }

            return l_ret;
        }
    }
}
