/*
 * Extension methods that copy values between Web Forms controls and a model, enable or hide
 * controls by ID, and fill list controls. GetControlsValue walks all descendants depth-first. Each
 * control maps to a name made by dropping the first three characters of its ID, and its value goes
 * into a string dictionary or into a writable model property. Only list controls, text boxes and
 * hidden fields give values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace MyLibrary
{
    public static class WebControlExt
    {
        /// <summary>
        /// 取得所有子控制項的值：名稱為控制項 ID 去掉前三碼 (txt/ddl/hdf)
        /// </summary>
        public static void GetControlsValue<T>(this Control container, T model)
        {
            // For a string dictionary the names become keys; otherwise properties are looked up on
            // the compile-time type T.
            IDictionary<string, string> dict = model as IDictionary<string, string>;
            foreach (Control control in Descendants(container))
            {
                string value = GetValue(control);
                // For example, txtPayNo gives PayNo; controls with no ID, an ID of three
                // characters or fewer, or no readable value are skipped.
                if (value == null || control.ID == null || control.ID.Length <= 3) continue;
                string name = control.ID.Substring(3);

                if (dict != null)
                {
                    // When two controls map to one name, the one visited later wins.
                    dict[name] = value;
                    continue;
                }

                var property = typeof(T).GetProperty(name);
                if (property == null || !property.CanWrite) continue;
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                if (value.Trim() == "")
                {
                    // Blank text sets reference-type and nullable properties to null, so strings
                    // get null rather than ""; a plain int keeps its value.
                    if (!property.PropertyType.IsValueType || type != property.PropertyType) property.SetValue(model, null);
                }
                else
                {
                    // Text is trimmed and converted with the invariant culture, so "12" becomes
                    // 12; text that cannot be converted throws, leaving the properties already set
                    // as they are.
                    property.SetValue(model, Convert.ChangeType(value.Trim(), type, CultureInfo.InvariantCulture));
                }
            }
        }

        public static void SetControlsEnable(this Control container, bool isEnable)
        {
            // Only WebControl descendants change; HTML controls and the container itself do not.
            foreach (WebControl control in Descendants(container).OfType<WebControl>())
                control.Enabled = isEnable;
        }

        public static void SetControlsEnable(this Control container, string id, bool isEnable)
        {
            WebControl control = container.FindControl(id) as WebControl;
            if (control != null) control.Enabled = isEnable;
        }

        public static void SetControlVisible(this Control container, string id, bool isVisible)
        {
            Control control = container.FindControl(id);
            if (control != null) control.Visible = isVisible;
        }

        public static void SetControlValue(this Control container, string id, string value)
        {
            Control control = container.FindControl(id);
            if (control is ListControl)
            {
                ListControl list = (ListControl)control;
                // If the value is not among the items, the selection stays unchanged; a missing ID
                // or an unhandled control type does nothing.
                if (list.Items.FindByValue(value ?? "") != null) list.SelectedValue = value;
            }
            else if (control is ITextControl)
                ((ITextControl)control).Text = value;
            else if (control is HiddenField)
                ((HiddenField)control).Value = value;
            else if (control is HyperLink)
                ((HyperLink)control).Text = value;
        }

        public static string GetControlValue(this Control container, string id)
        {
            Control control = container.FindControl(id);
            // Null means no control has that ID, or its type is not one GetValue reads.
            return control == null ? null : GetValue(control);
        }

        public static void SetControlToolTip(WebControl control, string text)
        {
            control.ToolTip = text;
        }

        public static void BindListControlByDictData(this ListControl list, Dictionary<string, string> dict)
        {
            list.Items.Clear();
            // Existing items are removed first; each value becomes the display text and each key
            // the item value.
            foreach (KeyValuePair<string, string> item in dict)
                list.Items.Add(new ListItem(item.Value, item.Key));
        }

        private static string GetValue(Control control)
        {
            if (control is ListControl) return ((ListControl)control).SelectedValue;
            if (control is TextBox) return ((TextBox)control).Text;
            if (control is HiddenField) return ((HiddenField)control).Value;
            if (control is HtmlInputHidden) return ((HtmlInputHidden)control).Value;
            // Every other control type gives null, which GetControlsValue treats as no value.
            return null;
        }

        /// <summary>
        /// Yields each control before its children, recursing once per level of the tree.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control container)
        {
            foreach (Control control in container.Controls)
            {
                yield return control;
                foreach (Control child in Descendants(control))
                    yield return child;
            }
        }
    }
}
