/*
 * Tracks an enabled flag for each printing command in the fixed set given at construction, and
 * every flag starts out disabled. The base-class hooks read and change these flags, and Dirty is
 * raised only on an actual change. Visibility requests are ignored.
 */
using System.Collections.Generic;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Localization;
using DevExpress.XtraPrinting.Native;
namespace DevExpress.Wpf.Printing.UI {
	class CommandSet : CommandSetBase {
		Dictionary<PrintingSystemCommand, bool> commandDictionary = new Dictionary<PrintingSystemCommand, bool>();
		public CommandSet(IEnumerable<PrintingSystemCommand> commandIds) {
			// Dictionary.Add throws ArgumentException if commandIds repeats a command.
			foreach(PrintingSystemCommand command in commandIds)
				commandDictionary.Add(command, false);
		}
		public bool IsCommandEnabled(PrintingSystemCommand commandId) {
			// The indexer throws KeyNotFoundException for any command not given to the
			// constructor, and HasEnabledCommand passes that exception on.
			return commandDictionary[commandId];
		}
		protected override bool ContainsCommand(PrintingSystemCommand command) {
			return commandDictionary.ContainsKey(command);
		}
		protected override void EnableCommand(bool value, PrintingSystemCommand command) {
			if(commandDictionary.ContainsKey(command) && commandDictionary[command] != value) {
				commandDictionary[command] = value;
				Dirty = true;
			}
		}
		protected override bool HasEnabledCommand(PrintingSystemCommand[] commands) {
			foreach(PrintingSystemCommand command in commands)
				if(IsCommandEnabled(command))
					return true;
			return false;
		}
		protected override void SetCommandVisibilityCore(PrintingSystemCommand command, CommandVisibility visibility, Priority priority, PrintingSystemBase ps) {
		}
	}
}
