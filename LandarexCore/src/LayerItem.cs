/*
 * Builds a wall layer with name, thickness in metres, conductivity and layer type. It can be made
 * empty, copied from another layer, or read from a database node. Reading from a node looks up
 * tagged parameters and parses them with invariant culture after turning commas into dots. Bad
 * text is logged and read as zero.
 */
using System;
using System.Globalization;

namespace Landarex.Core
{
    public class LayerItem
    {
        

        public DbNode Node { get; set; }

        /// <summary>Имя слоя</summary>
        public string Name { get; set; }

        /// <summary>Толщина, м</summary>
        public double Thickness { get; set; }

        /// <summary>Теплопроводность, Вт/(м · °C)</summary>
        public double Conductivity { get; set; }

        /// <summary>Тип слоя</summary>
        public LayerItemType LayerType { get; set; }

        public LayerItem()
        {

        }

        public LayerItem(DbNode node)
        {
            Node = node;
            Name = node.Name;

            double valueDouble = 0;
            // Takes the first parameter tagged "-conduct". If there is none, str is null, parsing
            // is skipped, and conductivity stays 0.
            string str = node.Parameters.Find(t => t.Taglist.ContainsKey("-conduct"))?.Value.Replace(',', '.');

            if (!String.IsNullOrEmpty(str) && !double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out valueDouble))
            {
                // ошибка парсинга
                EventLog.Message($"{Name}: Lambda Parse error (string value '{str}')", MessageType.Error);
            }
            Conductivity = valueDouble;

            // The reset matters when the width tag is missing: otherwise the conductivity value
            // would become the thickness.
            valueDouble = 0;
            str = node.Parameters.Find(t => t.Taglist.ContainsKey("-width"))?.Value.Replace(',', '.');
            if (!string.IsNullOrEmpty(str) && !double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out valueDouble))
            {
                // ошибка парсинга
                EventLog.Message($"{Name}: Width Parse error (string value '{str}'", MessageType.Error);
            }
            // Width is given in millimetres, so "150" gives 0.15 m.
            Thickness = valueDouble / 1000;
        }

        /// <summary>
        /// The copy shares the same Node reference as the source layer.
        /// </summary>
        public LayerItem(LayerItem item)
        {
            Node = item.Node;
            Name = item.Name;
            Thickness = item.Thickness;
            Conductivity = item.Conductivity;
            LayerType = item.LayerType;
        }
    }
}
