/*
 * Handles clicks from runtime ribbon items: a button's CommandParameter is sent to the active
 * drawing's command line, and a text box's value is shown in a message box.
 */
using System;

using System.Windows.Input;
using System.Windows;
using Autodesk.Windows;

namespace RuntimeRibbon
{
    public class AdskCommandHandler : System.Windows.Input.ICommand
    {
        /// <summary>
        /// Always true, so items using this handler are never disabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            RibbonButton button = parameter as RibbonButton;
            if (button != null)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(
                        (string)button.CommandParameter,
                        true,
                        false,
                        true);
            }
            RibbonTextBox textbox = parameter as RibbonTextBox;
            if (textbox != null)
                System.Windows.Forms.MessageBox.Show(textbox.TextValue);
        }

    }
}
