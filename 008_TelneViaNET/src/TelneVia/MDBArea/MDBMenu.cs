/*
 * Builds a user's menu for an MDBApplication from "menu" database records or from an XML document.
 * It keeps three lists: top-level elements, a flat list of every element placed in the tree, and
 * search results. The authorization groups are fixed in the constructor and filter every record.
 * Each public synchronous/asynchronous pair calls one private async worker, which either loads
 * synchronously or awaits the load and then builds elements. Loading appends to the lists and
 * never clears them, so repeated calls accumulate elements. The list getters return new copies
 * sorted by Position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using TelneVia.DBClasses;
using TelneVia.Extensions;

namespace TelneVia
{
    public class MDBMenu
    {
        /// <summary>
        /// Used to build query filters, to check authorization and to attach to each element.
        /// </summary>
        private MDBApplication m_Application;
        /// <summary>
        /// Set once in the constructor and shared by every authorization check in this class.
        /// </summary>
        private MDBUserGroups m_Authorization;
        /// <summary>
        /// Root elements of the tree built by GetMenu or LoadFromXML.
        /// </summary>
        private List<MDBMenuElement> m_Elements;
        /// <summary>
        /// Flat pre-order list of every element placed in the tree, children included.
        /// </summary>
        private List<MDBMenuElement> m_AllElements;
        /// <summary>
        /// Filled only by the search methods, with no tree structure.
        /// </summary>
        private List<MDBMenuElement> m_SearchElements;
        /// <summary>
        /// Prefixed to XML Image attributes by plain string concatenation, with no separator added.
        /// </summary>
        private string m_ImagesPath;

        /// <summary>
        /// Group IDs as strings, set only by GetMenuAsync before Build runs, and read by Build when
        /// deciding whether to keep separators. It is a lazy Select, so it is re-evaluated each
        /// time it is enumerated.
        /// </summary>
        private IEnumerable<string> AuthLstID { get; set; }

        /// <summary>
        /// Gets the Elements
        /// </summary>
        public List<MDBMenuElement> Elements { get => m_Elements.OrderBy(o=>o.Position).ToList(); }
		
		/// <summary>
        /// Gets the AllElements including the submenus
        /// </summary>
        public List<MDBMenuElement> AllElements { get => m_AllElements.OrderBy(o => o.Position).ToList(); }
		
		/// <summary>
        /// Gets the SearchElements
        /// </summary>
        public List<MDBMenuElement> SearchElements { get => m_SearchElements.OrderBy(o => o.Position).ToList(); }

        /// <summary>
        /// Initialize the instace of the MDBMenu
        /// </summary>
        /// <param name="p_Application">The MDBApplication</param>
        /// <param name="p_ImagesPath">The complete path to the menu images</param>
        public MDBMenu(MDBApplication p_Application, String p_ImagesPath)
        {
            m_Application = p_Application;
            // With no logged-in user, the menu is built as if for the single Administrators group
            // taken from the application's security settings.
            if (p_Application.CurrentUser == null)
            {
                MDBUserGroups _Groups = new MDBUserGroups();
                _Groups.Add(p_Application.Security.UserGroups["Administrators"]);
                m_Authorization = _Groups;
            }
            else
                m_Authorization = p_Application.CurrentUser.GetGroups();

            m_Elements = new List<MDBMenuElement>();
            m_AllElements = new List<MDBMenuElement>();
            m_SearchElements = new List<MDBMenuElement>();
            m_ImagesPath = p_ImagesPath;
        }

        /// <summary>
        /// Initialize the instace of the MDBMenu using emergency mode
        /// </summary>
        /// <param name="p_Application">The MDBApplication</param>
        /// <param name="p_ImagesPath">The complete path to the menu images</param>
        /// <param name="p_SkipAuthorization">Skip the authorization and use the Administrators group</param>
        public MDBMenu(MDBApplication p_Application, String p_ImagesPath, bool p_SkipAuthorization)
        {
            m_Application = p_Application;
            // Here the Administrators fallback depends only on the flag, and CurrentUser is read
            // whenever the flag is false.
            if (p_SkipAuthorization)
            {
                MDBUserGroups _Groups = new MDBUserGroups();
                _Groups.Add(p_Application.Security.UserGroups["Administrators"]);
                m_Authorization = _Groups;
            }
            else
                m_Authorization = p_Application.CurrentUser.GetGroups();

            m_Elements = new List<MDBMenuElement>();
            m_AllElements = new List<MDBMenuElement>();
            m_SearchElements = new List<MDBMenuElement>();
            m_ImagesPath = p_ImagesPath;
        }

        /// <summary>
        /// Return the query parameters for main menu
        /// </summary>
        /// <param name="p_section"></param>
        /// <returns></returns>
        private Load_FromDB_Params GetEnabledParam(string p_section)
        {
            // Restricts rows to this application, the given section and enabled rows, in position
            // order; values go through m_Application.Vv before being placed in the filter text.
            return new Load_FromDB_Params()
            {
                Filtro = $"id_application = {(int)m_Application.Application} AND section = {m_Application.Vv(p_section)} AND enabled = {m_Application.Vv(true)}",
                SortExpression = "position"
            };
        }

        /// <summary>
        /// Return the query parameters for main menu
        /// </summary>
        /// <param name="p_section"></param>
        /// <returns></returns>
        private Load_FromDB_Params GetParam(string p_section)
        {
            // Same filter as GetEnabledParam without the enabled condition, so disabled rows are
            // loaded too.
            return new Load_FromDB_Params()
            {
                Filtro = $"id_application = {(int)m_Application.Application} AND section = {m_Application.Vv(p_section)}",
                SortExpression = "position"
            };
        }

        /// <summary>
        /// Return the query parameters for the menu search
        /// </summary>
        /// <param name="p_name"></param>
        /// <returns></returns>
        private Load_FromDB_Params GetSearchParams(string p_name)
        {
            // Wraps the term in % on both sides for a substring LIKE match across all sections,
            // e.g. "ord" becomes "%ord%".
            return new Load_FromDB_Params()
            {
                Filtro = $"id_application = {(int)m_Application.Application} AND text like {m_Application.Vv("%" + p_name + "%")} AND enabled = {m_Application.Vv(true)}",
                SortExpression = "position"
            };
        }

        /// <summary>
        /// Return all menu enabled elements options
        /// </summary>
        /// <param name="p_section">Menu section</param>
        /// <returns></returns>
        public List<MDBLeftMenuElement> GetLeftMenu(string p_section)
        {
            // With p_sync true the worker never awaits, so the task is already complete and
            // GetResult does not wait on another thread.
            return GetLeftMenuAsync(p_section, true).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Return all menu enabled elements options async
        /// </summary>
        /// <param name="p_section">Menu section</param>
        /// <returns></returns>
        public Task<List<MDBLeftMenuElement>> GetLeftMenuAsync(string p_section)
        {
            return GetLeftMenuAsync(p_section, false);
        }

        /// <summary>
        /// Returns the converted list directly and leaves this instance's element lists untouched.
        /// </summary>
        private async Task<List<MDBLeftMenuElement>> GetLeftMenuAsync(string p_section, bool p_sync)
        {
            var param = GetEnabledParam(p_section);
            var entityList = new MDB_DBClassList<menu>(m_Application);
            if (p_sync)
            {
                entityList.Load_FromDB(param);
            }
            else
            {
                await entityList.Load_FromDBAsync(param);
            }
            return entityList.ToLeftMenu(m_Application, m_Authorization);
        }

        /// <summary>
        /// Return all menu elements options
        /// </summary>
        /// <param name="p_section">Menu section</param>
        /// <param name="p_only_enabled">Return only enabled elements</param>
        public void GetMenu(string p_section, bool p_only_enabled = false)
        {
            // Results go into Elements and AllElements rather than being returned; by default
            // disabled rows are included.
            GetMenuAsync(p_section, p_only_enabled, true).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Return all menu elements options
        /// </summary>
        /// <param name="p_section">Menu section</param>
        public Task GetMenuAsync(string p_section)
        {
            return GetMenuAsync(p_section, false, false);
        }

        /// <summary>
        /// Return all search menu elements options
        /// </summary>
        /// <param name="p_nome">Text to search</param>
        public void GetRicerca(string p_nome)
        {
            // Results are appended to SearchElements, so earlier search results remain.
            GetRicercaAsync(p_nome, true).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Return all search menu elements options
        /// </summary>
        /// <param name="p_nome">Text to search</param>
        public Task GetRicercaAsync(string p_nome)
        {
            return GetRicercaAsync(p_nome, false);
        }

        /// <summary>
        /// Return only enabled menu elements options
        /// </summary>
        /// <param name="p_section">Menu section</param>
        public void GetEnabledMenu(String p_section)
        {
            GetMenuAsync(p_section, true, true).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Return only enabled menu elements options
        /// </summary>
        /// <param name="p_section">Menu section</param>
        /// <returns></returns>
        public Task GetMenuEnabledAsync(string p_section)
        {
            return GetMenuAsync(p_section, true, false);
        }

        private async Task GetRicercaAsync(string p_nome, bool p_sync)
        {
            var _param = GetSearchParams(p_nome);

            var _MenuDataTable = new MDB_DBClassList<menu>(m_Application);
            if (p_sync)
            {
                _MenuDataTable.Load_FromDB(_param);
            }
            else
            {
                await _MenuDataTable.Load_FromDBAsync(_param);
            }

            // More than 1000 distinct id_parent values throws before any element is added, e.g.
            // 1001 distinct parents fails.
            if (_MenuDataTable.Select(x => x.id_parent).Distinct().Count() > 1000)//Considero 1000 il massimo dei submenu rippetuti con child positivo
                throw new Exception("Errore nella configurazione del menù, troppe ricorsioni");

            // Only records that are authorized themselves are kept, with no breadcrumb or children
            // attached.
            m_SearchElements.AddRange(_MenuDataTable.Where(x => x.IsAuthorized(m_Application, m_Authorization)).Select(t => new MDBMenuElement(t, m_Authorization, m_ImagesPath, m_Application)));
        }

        private async Task GetMenuAsync(string p_section, bool p_only_enabled, bool p_sync)
        {
            var _param = p_only_enabled ? GetEnabledParam(p_section) : GetParam(p_section);
            var _MenuDataTable = new MDB_DBClassList<menu>(m_Application);
            if (p_sync)
            {
                _MenuDataTable.Load_FromDB(_param);
            }
            else
            {
                await _MenuDataTable.Load_FromDBAsync(_param);
            }
            // An empty result returns with the lists unchanged and AuthLstID not set.
            if (_MenuDataTable.Count() == 0)
                return;

            if (_MenuDataTable.Select(x => x.id_parent).Distinct().Count() > 1000)//Considero 1000 il massimo dei submenu rippetuti con child positivo
                throw new Exception("Errore nella configurazione del menù, troppe ricorsioni");

            AuthLstID = m_Authorization.Select(t => t.ID.ToString());
            var _ids = new HashSet<int>(_MenuDataTable.Select(x => x.id));

            // Root candidates are parent IDs that match no loaded record.
            IEnumerable<int> _parents = _MenuDataTable.Select(x => x.id_parent).Distinct().Where(p => !_ids.Contains(p));
            // Picks 0 if it is a candidate, otherwise the smallest candidate; if every parent is
            // itself a loaded record, falls back to the smallest id_parent. Example: records 10
            // (parent 3), 11 (parent 10) and 12 (parent 4) give candidates {3, 4}, so the root is
            // 3 and record 12 is not built.
            var _p = _parents.Contains(0) ? 0 : _parents.DefaultIfEmpty(_MenuDataTable.Min(x => x.id_parent)).Min();//parent esistente più basso...

            // Build fills m_AllElements as it recurses and returns only the root level.
            m_Elements.AddRange(Build(_MenuDataTable, _p));
        }


        /// <summary>
        /// Construct the menu element tree
        /// </summary>
        /// <param name="entityList">The menu records</param>
        /// <param name="id">The parent id</param>
        /// <param name="breadCrumb">The breadcrumb of the parent</param>
        private List<MDBMenuElement> Build(MDB_DBClassList<menu> entityList, int id, string breadCrumb = "")
        {
            // Keeps records that are authorized or have an authorized child, then only those
            // directly under id; each recursive call rescans the whole list.
            List<menu> _filtered_parent = entityList.Where(x => x.IsAuthorized(m_Application, m_Authorization) || x.IsChildAuthorized(entityList, m_Application, m_Authorization)).Where(x => x.id_parent == id).ToList();

            var elements = new List<MDBMenuElement>();

            foreach (menu el in _filtered_parent)
            {
                MDBMenuElement menuElement = new MDBMenuElement(el, m_Authorization, m_ImagesPath, m_Application);
                // Joins the ancestors' texts with "|", e.g. "Archivi" then child "Clienti" gives
                // "Archivi|Clienti".
                menuElement.BreadCrumb = (!string.IsNullOrEmpty(breadCrumb) ? breadCrumb + "|" : breadCrumb) + menuElement.Text;
                // Added before its children, giving pre-order, and added even if it is a separator
                // dropped below.
                m_AllElements.Add(menuElement);
                menuElement.m_ChildElements.AddRange(Build(entityList, el.id, menuElement.BreadCrumb));

                // separatore solo se recca autorizzazione evito doppioni liste appensi
                var _lastauthorizedelement = elements.Where(e => e.IsAuthorized).LastOrDefault();
                // True only when this level already holds an authorized element whose
                // UserAuthorization is "*" or shares an ID with the user's groups. Example: groups
                // {2, 5} and "1,5" intersect on 5, giving true.
                bool _authozizelast = false;
                if (_lastauthorizedelement != null)
                    _authozizelast = elements.Count() > 0 ?
                    ((_lastauthorizedelement.UserAuthorization == "*" ? true : AuthLstID.Intersect(_lastauthorizedelement.UserAuthorization.Split(",")).Any()) ? true : false)
                    : false;
                // A separator is kept only after such an element, so a level never starts with
                // one; non-separators are always kept.
                if (menuElement.Type == MenuElementType.Separatore && _authozizelast)
                {
                    elements.Add(menuElement);
                }
                else if (menuElement.Type != MenuElementType.Separatore)
                    elements.Add(menuElement);
            }
            return elements;
        }

        /// <summary>
        /// Load the Menu from a XML file
        /// </summary>
        /// <param name="p_XMLFile">The XML document</param>
        public void LoadFromXML(XDocument p_XMLFile)
        {
            // Reads Item elements directly under any Menu element; nested Item elements become
            // children through LoadXMLElements.
            IEnumerable<MDBMenuElement> _elements = LoadXMLElements(p_XMLFile.Descendants("Menu").Elements("Item"));
            foreach (MDBMenuElement _menuElement in _elements)
            {
                // Only top-level items are filtered here; unauthorized children stay in each
                // element's child list but are skipped in AllElements.
                if (_menuElement.IsAuthorized)
                {
                    m_Elements.Add(_menuElement);
                    AddToAllElements(_menuElement);
                }
            }
        }

        /// <summary>
        /// Pre-order walk that skips unauthorized children together with their whole subtrees.
        /// </summary>
        private void AddToAllElements(MDBMenuElement p_Element)
        {
            m_AllElements.Add(p_Element);
            foreach (MDBMenuElement _child in p_Element.m_ChildElements.Where(c => c.IsAuthorized))
                AddToAllElements(_child);
        }

        /// <summary>
        /// Missing attributes get defaults: ID_Parent and Position -1, UserAuthorization "*",
        /// Enabled true, Type Elemento, DeviceType Desktop, Options null (also when empty).
        /// Non-numeric values make the Convert calls throw. Image is m_ImagesPath plus the value,
        /// e.g. "img/" + "home.png" gives "img/home.png".
        /// </summary>
        private List<MDBMenuElement> LoadXMLElements(IEnumerable<XElement> p_Elements)
        {
            return (from item in p_Elements select new MDBMenuElement()
            {
                // Every XML element gets ID -1, so IDs do not distinguish them.
                ID = -1,
                IDParent = item.Attribute("ID_Parent") == null ? -1 : Convert.ToInt32(item.Attribute("ID_Parent").Value),
                tbAuthorization = m_Authorization,
                Text = item.Attribute("Text") == null ? String.Empty : item.Attribute("Text").Value,
                Name = item.Attribute("Name") == null ? String.Empty : item.Attribute("Name").Value,
                Link = item.Attribute("Link") == null ? String.Empty : item.Attribute("Link").Value,
                Image = item.Attribute("Image") == null || item.Attribute("Image").Value.Equals(String.Empty) ? String.Empty : m_ImagesPath + item.Attribute("Image").Value,
                Enabled = item.Attribute("Enabled") == null || Convert.ToBoolean(item.Attribute("Enabled").Value),
                Type = item.Attribute("Type") != null ? (MenuElementType)Convert.ToInt16(item.Attribute("Type").Value) : MenuElementType.Elemento,
                DeviceType = item.Attribute("DeviceType") != null ? (MenuElementDeviceType)Convert.ToInt16(item.Attribute("DeviceType").Value) : MenuElementDeviceType.Desktop,
                Options = item.Attribute("Options") != null && !item.Attribute("Options").Value.Equals(string.Empty) ? (MenuElementOption)Convert.ToInt16(item.Attribute("Options").Value) : (MenuElementOption?)null,
                UserAuthorization = item.Attribute("UserAuthorization") == null ? "*" : item.Attribute("UserAuthorization").Value,
                Position = item.Attribute("Position") == null ? -1 : Convert.ToInt32(item.Attribute("Position").Value),
                Target = item.Attribute("Target") == null ? "" : item.Attribute("Target").Value,
                Color = item.Attribute("Color") == null ? "" : item.Attribute("Color").Value,
                Size = item.Attribute("Size") == null ? "" : item.Attribute("Size").Value,
                m_ChildElements = LoadXMLElements(item.Elements("Item")),
                MDBApp = m_Application
            }).ToList();
        }
    }
}
