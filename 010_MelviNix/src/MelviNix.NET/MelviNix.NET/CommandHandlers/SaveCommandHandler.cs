/*
 * Two DevExpress report designer command handlers pass selected commands to a callback given at
 * construction. SaveCommandHandler claims undo, redo, close and the save commands, and
 * CancelCommandHandler claims only exit. For a claimed command, CanHandleCommand sets
 * useNextHandler to false and returns true, and HandleCommand then hands the command to the
 * callback. Any other command is left to the next handler.
 */
using DevExpress.XtraReports.UserDesigner;
using System;
using System.Runtime.InteropServices;

namespace MelviNix
{
    [ComVisible(false)]
    public class SaveCommandHandler : ICommandHandler
    {
        readonly Action<ReportCommand> method;
        public SaveCommandHandler(Action<ReportCommand> method)
        {
            this.method = method;
        }

        public void HandleCommand(ReportCommand command, object[] args)
        {
            method(command);
        }
        public bool CanHandleCommand(ReportCommand command, ref bool useNextHandler)
        {
            // The return value is always the inverse of useNextHandler, so claiming a command and
            // stopping the chain are one decision.
            if(command == ReportCommand.Undo || command == ReportCommand.Redo || command == ReportCommand.Save || command == ReportCommand.SaveAll || command == ReportCommand.Close || command == ReportCommand.SaveAs || command == ReportCommand.SaveFileDialog)
            {
                useNextHandler = false;
            }
            else
            {
                useNextHandler = true;
            }
            return !useNextHandler;
        }
    }

    [ComVisible(false)]
    public class CancelCommandHandler : ICommandHandler
    {
        readonly Action<ReportCommand> method;
        public CancelCommandHandler(Action<ReportCommand> method)
        {
            this.method = method;
        }

        public void HandleCommand(ReportCommand command, object[] args)
        {
            method(command);
        }
        public bool CanHandleCommand(ReportCommand command, ref bool useNextHandler)
        {
            if (command == ReportCommand.Exit)
            {
                useNextHandler = false;
            }
            else
            {
                useNextHandler = true;
            }
            return !useNextHandler;
        }
    }
}
