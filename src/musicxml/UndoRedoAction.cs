/*
 * Records one property edit made by Editable.Edit: the edited object, the property's id from
 * Editable's static name table, and the values before and after, which Undo and Redo write back.
 */
namespace WelteRix.musicxml
{
    public class UndoRedoAction
    {
        private Editable objToModify;
        public Editable ObjToModify
        {
            get { return objToModify; }
            set { objToModify = value; }
        }

        private short propertyId;
        public short PropertyId
        {
            get { return propertyId; }
            set { propertyId = value; }
        }

        private object previousValue;
        public object PreviousValue
        {
            get { return previousValue; }
            set { previousValue = value; }
        }

        private object newValue;
        public object NewValue
        {
            get { return newValue; }
            set { newValue = value; }
        }
    }
}
