/*
 * Looks up localized messages in a ResourceManager for a settable culture, which starts as the
 * thread's current culture. An empty id yields the "not found" text, and an unknown id returns the
 * id itself.
 */
using System.Globalization;
using System.Resources;

namespace MelviNix;

public class Localizer
{
  private const string g_sMessageNotFound = "Message({0}) not found !";
  private ResourceManager _rm;
  private CultureInfo _cultureInfo;

  public Localizer(ResourceManager a_rm)
  {
    _rm = a_rm;
    _cultureInfo = CultureInfo.CurrentCulture;
  }

  public CultureInfo CultureInfo
  {
    set => _cultureInfo = value;
  }

  public string GetMsg(string id)
  {
    if (string.IsNullOrEmpty(id)) return string.Format(g_sMessageNotFound, id);
    var message = _rm.GetString(id, _cultureInfo);
    if (message == null) return id;
    return message;
  }

  public string this[string id] => GetMsg(id);
}
