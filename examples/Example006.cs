using System;
using InputCurve;

// 006: opens the curve dialog on a table of five points; prints the result, the points and the highlights
static class Example006
{
    public static void Run(string[] args)
    {
        var form = new InputCurveForm { Text = "Curva", RequiredHighlights = 1, ConfirmClosing = true };
        form.AddColumnNumeric("Portata", 2);
        form.AddColumnNumeric("Quota", 1);
        double[] x = { 0, 1, 2, 3, 4 }, y = { 10, 12.5, 13.2, 12.8, 11 };
        for (int i = 0; i < x.Length; i++) form.AddData(x[i], y[i]);
        form.DataChanged = false;
        Console.WriteLine("Result: " + form.ShowDialog());
        for (int i = 0; i < form.GetDataCount(); i++)
            Console.WriteLine($"{form.GetData(i, 0)} {form.GetData(i, 1)}{(form.GetHighlight(i) ? " *" : "")}");
    }
}
