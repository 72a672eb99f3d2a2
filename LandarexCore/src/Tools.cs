using System.Collections.Generic;
using System.Linq;
using System;
namespace Landarex.Core;

public static class Tools
{
    /// <summary>Вычисление коэффициента теплопередачи (с документом с расчётом температуры поверхности ограждающих конструкций (с)ДТ1-ТПОК)</summary>
    public static double GetHeatTransferCoefficient(List<LayerItem> layers)
    {
        // The sum of thickness/conductivity per layer plus a fixed 0.17 is the total resistance. A
        // layer with zero conductivity makes its term infinite or NaN, so the result becomes zero
        // or NaN.
        return 1 / (layers.Sum(n => n.Thickness / n.Conductivity) + 0.17);
    }

    /// <summary>Вычисление толщины утеплителя</summary>
    /// <param name="layers">Список слоёв</param>
    /// <param name="insulationConductivity">Теплопроводность утеплителя</param>
    /// <param name="htc">Коэффициента теплопередачи</param>
    /// <param name="rounding">Округление в мм</param>
    /// <returns></returns>
    public static double GetInsulationThickness(List<LayerItem> layers, double insulationConductivity, double htc, double rounding = 0.0)
    {
        // A step of zero or less returns the unrounded thickness in metres.
        if (rounding > 0)
        {
            // Required insulation resistance is 1/htc minus existing layers and the 0.17 term,
            // times conductivity; a negative result means the layers already meet the target.
            return Round(((1 / htc) - (layers.Sum(n => n.Thickness / n.Conductivity)) - 0.17) * insulationConductivity, rounding);   
        }

        return ((1 / htc) - (layers.Sum(n => n.Thickness / n.Conductivity)) - 0.17) * insulationConductivity;
    }

    /// <summary>Вычисление толщины утеплителя</summary>
    /// <param name="layer">Конкретный слой</param>
    /// <param name="insulationConductivity">Теплопроводность утеплителя</param>
    /// <param name="htc">Коэффициента теплопередачи</param>
    /// <param name="rounding">Округление в мм</param>
    /// <returns></returns>
    public static double GetInsulationThickness(LayerItem layer, double insulationConductivity, double htc, double rounding = 0.0)
    {
        if (rounding > 0)
        {
            return Round(((1 / htc) - (layer.Thickness / layer.Conductivity) - 0.17) * insulationConductivity, rounding);   
        }

        return ((1 / htc) - (layer.Thickness / layer.Conductivity) - 0.17) * insulationConductivity;
    }

    private static double Round(double value, double rounding)
    {
        var factor = 1 / rounding;
        // Rounds up to the next multiple of the step, given in mm, on a value in metres: value
        // 0.0812 with rounding 10 gives factor 0.1, ceil(8.12)/0.1/1000 = 0.09.
        return (Math.Ceiling(value * factor * 1000) / factor) / 1000;
    }
}
