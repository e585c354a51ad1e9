/*
 * Decides which menu rows a user may see and maps the visible rows to left-menu elements.
 * IsAuthorized checks a row's comma-separated group list, where "*" admits everyone and "0" admits
 * super admins; IsChildAuthorized searches enabled descendants; ToLeftMenu filters with
 * IsAuthorized only.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVia.Extensions
{
    public static class MenuExtension
    {
        /// <summary>
        /// Returns on the first matching group, so "0,3" admits a super admin or any member of
        /// group 3; a list that fails HasValue denies access.
        /// </summary>
        static internal bool IsAuthorized(this TelneVia.DBClasses.menu entity, MDBApplication p_app, MDBUserGroups p_Authorization)
        {
            //public user
            if (entity.user_authorization == "*")
                return true;
            //not valid
            if (!MDBExtensions.HasValue(entity.user_authorization))
                return false;

            //authorization list.
            var authorizedGroups = MDBExtensions.Split(entity.user_authorization, ",");

            foreach (var g in authorizedGroups)
            {
                //super admin
                if (g.Equals("0") && p_app.CurrentUser.IsSuperAdmin)
                    return true;

                //logged user
                foreach (var currentUserGroup in p_Authorization)
                {
                    // Compares as exact, case-sensitive strings against the group ID's ToString
                    // form.
                    if (g.Equals(currentUserGroup.ID.ToString()))
                        return true;

                }
            }
            return false;
        }

        /// <summary>
        /// children can have a 'worse' authorization than its parent.
        /// meaning parent item has 'IsAuthorized == false', but childs have.
        /// if any children is authorized returns true.
        /// </summary>
        internal static bool IsChildAuthorized(this TelneVia.DBClasses.menu entity, List<TelneVia.DBClasses.menu> entityList, MDBApplication p_app, MDBUserGroups p_Authorization)
        {
            // Only enabled direct children count, so a disabled child's subtree is never searched.
            var entityChilds = entityList.Where(x => x.id_parent == entity.id).Where(x => x.enabled).ToList();
            if (entityChilds.Any(x => IsAuthorized(x, p_app, p_Authorization))) return true;

            //OR
            foreach (var child in entityChilds)
            {
                // All direct children are checked before the search descends depth-first into each
                // one.
                if (IsChildAuthorized(child, entityList, p_app, p_Authorization))
                    return true;
            }
            return false;
        }

        static internal List<MDBLeftMenuElement> ToLeftMenu(this MDB_DBClassList<TelneVia.DBClasses.menu> entityList, MDBApplication p_app, MDBUserGroups p_Authorization)
        {
            // Disabled rows that pass authorization are kept, with Enabled set to false.
            return entityList
                .Where(x => x.IsAuthorized(p_app, p_Authorization))
                .ToList()
                .Select<TelneVia.DBClasses.menu, MDBLeftMenuElement>(x => { 
                    // Type 0 becomes MenuNode and other values are cast; EnabledSuperAdmin holds
                    // only for a list of exactly "0", and ids of 10000 or more are marked Extra.
                    return new MDBLeftMenuElement
                    {
                        Id = x.id,
                        Text = x.text,
                        Type = x.type == 0 ? MenuElementType.MenuNode : (MenuElementType)MDBUtilities.ToInt(x.type),
                        Image = x.image,
                        Color = x.color,
                        Link = x.link,
                        Name = x.function_name,
                        Enabled = x.enabled,
                        EnabledSuperAdmin = x.user_authorization == "0", //SUPERADMIN
                        Target = x.target,
                        Header = x.header,
                        Extra = x.id >= 10000,
                    };
                })
                .ToList();
        }
    }
}
