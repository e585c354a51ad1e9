/*
 * Builds display text for a row of an MDBClass from a template of bracketed field names, used for
 * both the class's description template and its tooltip fields. GenerateStringDescription copies
 * literal text and hands each bracketed name to GetFieldInformation. Depending on a leading '+' or
 * '-', that method returns a column description, a raw value, or a formatted or looked-up value.
 * With an empty template, the row's key values joined by commas are returned instead.
 */
using TelneVia;
using System;


namespace TelneVia {

    public class MDBDescriptionGenerator {

        /* VARIABLES */

        private MDBApplication m_Application;
        private MDBClass m_Class;

        /* CONSTRUCTORS */

        public MDBDescriptionGenerator(MDBApplication a_Application, MDBClass a_Class) {
            m_Application = a_Application;
            m_Class = a_Class;
        }
        /// <summary>
        /// Field names arrive upper-cased and non-empty. '+' returns the column's Description
        /// instead of any row data. '-' reads the row value directly, without the column lookup the
        /// other cases use. With no prefix the column must exist, and a null value yields an empty
        /// string.
        /// </summary>
        private string GetFieldInformation(string a_sField, MDBDataRow a_Row) {
            try {
                MDBColumns columns = m_Class.GetColumns();
                string info;

                // информация об owner-поле
                if (a_sField[0] == '+') {
                    a_sField = a_sField.TrimStart('+');
                    MDBColumn owner_column = columns[a_sField];
                    if (owner_column == null)
                        throw new MDBException(this, $"bad description: column [{a_sField}] is not exist");
                    info = owner_column.Description;
                }

                // сырое значение поля
                else if (a_sField[0] == '-') {
                    a_sField = a_sField.TrimStart('-');
                    object value = a_Row[a_sField];
                    info = value == null ? string.Empty : value.ToString();
                }

                // собственное информативное поле
                else {
                    MDBColumn column = columns[a_sField];
                    if (column == null)
                        throw new MDBException(this, $"bad description. Column [{a_sField}] is not exist");

                    object value = a_Row[a_sField];
                    if (value == null) {
                        info = string.Empty;
                    }

                    else if (column.VisualizationType == EColumnVisualizationType.Text) {
                        // Text columns are formatted by the column itself. Any other visualization
                        // type is resolved through the column's lookup.
                        info = column.FormatOutputValue(value).ToString();
                    }
                    else {
                        // чтение описания из таблицы
                        MDBLookupDataProvider lookupDataProvider = column.Lookup.DataProvider;
                        MDBLookupRow lookupRow = null;
                        // For a parametric lookup, each parameter first takes its value from the
                        // current row. Otherwise the lookup row is searched by the value's text.
                        if (column.Lookup.IsParametric && column.Lookup.HaveParameters) {
                            foreach (MDBLookupParameter lookupParameter in column.Lookup.Parameters)
                                lookupParameter.Value = a_Row[lookupParameter.Column.Name];
                            lookupRow = lookupDataProvider.Load(value, column.Lookup.Parameters);
                        }
                        else {
                            lookupRow = lookupDataProvider.LoadRow(value.ToString());
                        }
                        if (lookupRow == null) {
                            info = string.Empty;
                        }
                        else {
                            object v = lookupRow.Value;
                            // A missing lookup row yields an empty string, while a found row with
                            // a null value falls back to the raw value's text.
                            info = v == null ? value.ToString() : v.ToString();
                        }
                    }
                }
                return info;
            }
            catch (Exception E) {
                throw E;
            }
        }

        /// <summary>
        /// Генерирует описание строки по шаблону описания класса.
        /// </summary>
        /// <param name="a_Row">Строка данных из таблицы класса</param>
        /// <returns></returns>
        public string GenerateDescription(MDBDataRow a_Row) {
            return GenerateStringDescription(a_Row, m_Class.DescriptionTemplate);
        }

        /// <summary>
        /// Генерирует информационную подсказку 
        /// Для формирования подсказки в поле табл. mdb_f соответствующие атрибуты заполняются значением в следующем формате:
        /// [Поле1][Поле2]...[ПолеN]
        /// </summary>
        /// <param name="a_Row">Строка данных из таблицы класса</param>
        /// <returns></returns>
        public string GenerateTooltip(MDBDataRow a_Row) {
            return GenerateStringDescription(a_Row, m_Class.TooltipFields);
        }

        internal string GenerateStringDescription(MDBDataRow a_Row, string Template) {
            string sDescription = Template;
            if (!string.IsNullOrEmpty(sDescription)) {
                string sResult = string.Empty;
                string sCurrentField = string.Empty;
                // nLayer counts bracket depth, and only the outermost brackets are dropped. Inner
                // brackets become part of the field name, and text after an unclosed '[' is lost.
                // Example: "[NAME], [-CODE]" with NAME shown as Alice and CODE 42 gives "Alice,
                // 42".
                int nLayer = 0;
                bool bEntry = false;
                // формируем строку по шаблону: вставляем данные в соответствующий части шаблонной строки маркер
                foreach (char ch in sDescription) {
                    // проверяем положение символа в строке
                    if (ch == '[') {
                        bEntry = true;
                        if (++nLayer == 1)
                            continue;
                    }
                    else if (ch == ']') {
                        if (--nLayer == 0) {
                            if (!string.IsNullOrEmpty(sCurrentField)) {
                                sResult += GetFieldInformation(sCurrentField.ToUpper(), a_Row);
                                sCurrentField = string.Empty;
                            }
                            bEntry = false;
                            continue;
                        }
                    }

                    // определяем в область имени, если меняем значения на выходе
                    if (bEntry)
                        sCurrentField += ch.ToString();
                    else
                        sResult += ch.ToString();
                }
                // Trailing commas and spaces are trimmed, so "[A], [B]" with B empty gives just
                // the text for A.
                sResult = sResult.TrimEnd(',', ' ');
                return sResult;
            }
            // Without a template, the key values are joined with commas: keys 10 and A give
            // "10,A". A class with no key columns throws.
            MDBColumns keyColumns = m_Class.GetKeyColumns();
            if (keyColumns == null || keyColumns.Count == 0) {
                throw new MDBException(this, "can't generate description without key columns");
            }
            else {
                string res = string.Empty;
                foreach (MDBColumn col in keyColumns) {
                    res += a_Row[col.Name].ToString() + ",";
                }
                return res.TrimEnd(',');
            }
        }

        public MDBApplication Application {
            get { return m_Application; }
        }
    }
}
