/*
 * Describes one report column: its names, labels, data type, length and flags. _ColumnName is the
 * value Context.SetSortExpression matches against; only _CustomLabel starts non-null.
 */
using System.Runtime.InteropServices;
using TelneVia;

namespace MelviNix;

[ComVisible(false)]
public class MDBRMColumn
{
  public string _CustomLabel = "";
  public string _DSName;
  public EColumnDataType _DataType;
  public string _GroupFunc;
  public bool _IsKey;
  public bool _IsLink;
  public bool _IsLookup;
  public bool _IsMultiSelect;
  public bool _IsUsed;
  public string _Label;
  public int _Length;

  public string _ColumnName;
  public string _Lookup;
  public string _Name;
  public int _Order;
  public string _VGName;
}
