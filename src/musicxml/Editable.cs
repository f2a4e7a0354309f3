/*
 * Lets a subclass change any public writable property by name and record each change so it can be
 * undone or redone. Property names map to short ids in two static dictionaries shared by all
 * instances. Each UndoRedoAction stores the id rather than the name.
 */
using System.Collections.Generic;
using System.Reflection;

namespace WelteRix.musicxml
{
    public class Editable
    {
        /// <summary>
        /// Name-to-id and id-to-name tables kept in step by getVarId. Ids grow from 0 in first-seen
        /// order.
        /// </summary>
        private static Dictionary<string, short> variables1 = new Dictionary<string, short>();
        private static Dictionary<short, string> variables2 = new Dictionary<short, string>();

        /// <summary>
        /// Edits a given value to an instance of a class. Also save the edit in an undo/redo stack action.
        /// </summary>
        /// <param name="variable">The variable to be edited</param>
        /// <param name="newValue">The new value of the variable</param>
        /// <param name="undoRedoActions">The undo/redo stack</param>
        public void Edit(string variable, object newValue, List<UndoRedoAction> undoRedoActions)
        {
            object previousValue = null;
            PropertyInfo propInfo = this.GetType().GetProperty(variable, BindingFlags.Public | BindingFlags.Instance);
            if (propInfo != null && propInfo.CanWrite)
            {
                previousValue = propInfo.GetValue(this, null);
                propInfo.SetValue(this, newValue, null);
            }
            // The action is recorded even when no writable property matched, in which case
            // PreviousValue stays null.
            UndoRedoAction undoRedoAction = new UndoRedoAction();
            undoRedoAction.PropertyId = getVarId(variable);
            undoRedoAction.ObjToModify = this;
            undoRedoAction.PreviousValue = previousValue;
            undoRedoAction.NewValue = newValue;
            undoRedoActions.Add(undoRedoAction);
        }

        public void Redo(UndoRedoAction action)
        {
            // Sets the property on this instance, not on action.ObjToModify, so it should be
            // called on that object. An id never issued by getVarId makes the dictionary indexer
            // throw.
            PropertyInfo propInfo = this.GetType().GetProperty(variables2[action.PropertyId], BindingFlags.Public | BindingFlags.Instance);
            if (propInfo != null && propInfo.CanWrite)
            {
                propInfo.SetValue(this, action.NewValue, null);
            }
        }

        public void Undo(UndoRedoAction action)
        {
            PropertyInfo propInfo = this.GetType().GetProperty(variables2[action.PropertyId], BindingFlags.Public | BindingFlags.Instance);
            if (propInfo != null && propInfo.CanWrite)
            {
                propInfo.SetValue(this, action.PreviousValue, null);
            }
        }

        private short getVarId(string varName)
        {
            if (variables1.ContainsKey(varName))
            {
                return variables1[varName];
            }

            short varId = (short)variables1.Keys.Count;
            variables1.Add(varName, varId);
            variables2.Add(varId, varName);

            return varId;
        }
    }
}
