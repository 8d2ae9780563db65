/*
 * Builds an HTML table string from a list of objects, and offers format strings for bold, italic
 * and centered text. GetHtmlTable writes an optional header row from the captions. It then writes
 * one row per item, with one cell per field expression, and reads each value by reflection on the
 * property the expression names. Cells of even data rows get a light background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace _cyneVo
{
    /// <summary>
    /// Classe static pour la création du format Html
    /// </summary>
    public static class HTMLFormat
    {
        #region variable

        /// <summary>
        /// Each of these holds a {0} placeholder to fill with String.Format; for example,
        /// String.Format(Bold, "x") gives &lt;b&gt;x&lt;/b&gt;.
        /// </summary>
        public static String Bold = "<b>{0}</b>";
        public static String Italic = "<i>{0}</i>";
        public static String Centered = "<div style='width:90%;text-align: center;'>{0}</div>";

        #endregion variable

        #region methode

        /// <summary>
        /// Retourne un Tableaun Html à partir d'une Liste de T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="lst"></param>
        /// <param name="HeaderColor"></param>
        /// <param name="RowColor"></param>
        /// <param name="ColumnCaptions"></param>
        /// <param name="Fields"></param>
        /// <returns></returns>
        public static String GetHtmlTable<T>(List<T> lst, String HeaderColor, String RowColor, String[] ColumnCaptions
            , params Expression<Func<T, object>>[] Fields)
        {
            StringBuilder build = new StringBuilder();
            // An empty color leaves the tr tag with no style attribute at all.
            String Styleheader = HeaderColor != "" ? "style='background-color:" + HeaderColor + "'" : "";

            String Stylerow = RowColor != "" ? "style='background-color:" + RowColor + "'" : "";

            String TableStyle = "style='padding:3px 0px 3px 0px; text-align:left;'";

            //TITRES
            build.AppendLine("<table style='margin:1px; width:99%;'>");
            // Captions are written as given and are not matched against Fields by count, so the
            // header can be shorter or longer than the data rows.
            if (ColumnCaptions.Length > 0)//Titre des colonnes
            {
                build.AppendLine("<tr "  + Styleheader + ">");
                foreach (String col in ColumnCaptions)
                    build.Append("<th>" + col + "</th>");
                build.AppendLine("</tr>");
            }

            //ROW
            int i = 1;
            foreach (T item in lst)
            {
                build.AppendLine("<tr " + Stylerow + ">");
                foreach (Expression<Func<T, object>> Field in Fields)
                {
                    string name = "";

                    // A property of reference type gives a MemberExpression body directly. A
                    // value-type property such as int is wrapped in a Convert UnaryExpression to
                    // fit Func<T, object>, so its Operand holds the member.
                    if (Field.Body is MemberExpression)
                        name = ((MemberExpression)Field.Body).Member.Name;
                    else
                        name = ((MemberExpression)((UnaryExpression)Field.Body).Operand).Member.Name;

                    String value = "";
                    PropertyInfo prop = typeof(T).GetProperty(name);

                    // A name that is not a public property of T, such as a field, leaves the cell
                    // empty, and so does a null value.
                    if (prop != null)
                    {
                        object raw = prop.GetValue(item, null);
                        value = raw != null ? raw.ToString() : "";
                    }

                    String tbstylerow = TableStyle;
                    // i counts rows from 1, so rows 2, 4 and 6 turn text-align:left;' into
                    // text-align:left; background-color:#FFF4E8' on every cell of the row.
                    if (i % 2 == 0)
                        tbstylerow =  tbstylerow.Replace(";'", "; background-color:#FFF4E8'");
                    

                    build.Append("<td " +  tbstylerow + ">" + value + "</td>");
                }
                build.AppendLine("</tr>");
                i++;
            }

            build.AppendLine("</table>");


            return build.ToString();
        }

        #endregion methode
    }
}
