/*
 * Plain holder of three integer identifiers for one subreport entry.
 */
using System.Runtime.InteropServices;

namespace MelviNix;

[ComVisible(false)]
public class MDBRMSubreportItem
{
  public int _CategoryId;
  public int _SizeType;
  public int _TypeId;
}
