using System;
using System.ComponentModel;

namespace Galteren.DataEntities
{
    /// <summary>
    /// Represents a task paper as Model class
    /// </summary>
    public class GalterenTask : INotifyPropertyChanged
    {
        #region Private Instance Variables

        private bool _IsDone;
        private bool _LeftNotDone;

        private string _LeftNotDoneText = "No";
       
            #endregion Private Instance Variables

            #region Public Instance Properties

            /// <summary>
            /// Desciption to be shown in the task per list
            /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Hands the task to be performed on, 
        /// either l/ Left, r/ Right, or b/ Both
        /// </summary>
        public string Hands { get; set; }

        /// <summary>
        /// Specific code based on the category and anatomy part
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Option that is concatenated to the 
        /// Required answers on the task details
        /// </summary>
        public string Option { get; set; }

        #region Public Properties Bound to View Labels

        /// <summary>
        /// Answer to show on Yes/No is the Task Left Not Done 
        /// 1). If not answered
        /// No
        /// 2). If any answer is given
        /// No*
        /// Notifies when changed
        /// </summary>
        public string LeftNotDoneText
        {
            get { return _LeftNotDoneText; }
            set
            {
                // Skips the notification when the text is unchanged. IsDone, LeftNotDone and
                // ReasonNotDone raise PropertyChanged even when the same value is assigned again.
                if (value == _LeftNotDoneText)
                {
                    return;
                }
                _LeftNotDoneText = value;
                OnPropertyChanged("LeftNotDoneText");
            }
        }

        /// <summary>
        /// Updates the Left Not Done Answer,
        /// based on the details given for
        /// Required Answers text field
        /// </summary>
        /// <param name="answer"></param>
        public void UpdateLeftNotDoneText(String answer)
        {
            // A whitespace-only answer counts as no answer: "   " gives "No", and "x" gives "No*".
            LeftNotDoneText = String.IsNullOrWhiteSpace(answer) ?
                "No" : "No*";
        }

        /// <summary>
        /// Reason Updated when task is not done
        /// While Task Paper is in progress
        /// Notifies when changed
        /// </summary>
        public string ReasonNotDone
        {
            get { return _ReasonNotDone; }
            set
            {
                _ReasonNotDone = value;
                OnPropertyChanged("ReasonNotDone");
            }
        }

        /// <summary>
        /// Updates the Done Answer,
        /// based on the details given for
        /// Required Answers text field
        /// </summary>
        /// <param name="answer"></param>
        public void UpdateDoneText(String answer)
        {
            // Same rule as the left-not-done label: a blank answer gives "Yes", any other text
            // gives "Yes*".
            DoneText = String.IsNullOrWhiteSpace(answer) ?
                "Yes" : "Yes*";
        }

        /// <summary>
        /// Answer to show on Yes/No is the Task Done 
        /// 1). If not answered
        /// Yes
        /// 2). If any answer is given
        /// Yes*
        /// Notifies when changed
        /// </summary>
        public string DoneText
        {
            get { return _DoneText; }
            set
            {
                if (value == _DoneText) { return; }
                _DoneText = value;
                OnPropertyChanged("DoneText");
            }
        }

        #endregion Public Properties Bound to View Labels

        /// <summary>
        /// True when the task is marked as done
        /// <para/>
        /// Notifies when changed
        /// </summary>
        public bool IsDone
        {
            get { return _IsDone; }
            set
            {
                _IsDone = value;
                OnPropertyChanged("IsDone");
            }
        }

        /// <summary>
        /// True when the task is marked as left not done,
        /// <para/>
        /// Notifies when changed
        /// </summary>
        public bool LeftNotDone
        {
            get { return _LeftNotDone; }
            set
            {
                _LeftNotDone = value;
                OnPropertyChanged("LeftNotDone");
            }
        }

        /// <summary>
        /// A new, empty Task instance
        /// </summary>
        public static GalterenTask EmptyTask { get => new GalterenTask(); }

        private String _ReasonNotDone = "";

        /// <summary>
        /// These initializers run before either constructor body, so DoneText reads "Yes" before
        /// any answer is given.
        /// </summary>
        private String _DoneText = "Yes";

        #endregion Public Instance Properties

        /// <summary>
        /// Constructor to initialize a Model instance
        /// </summary>
        public GalterenTask()
        {
            // No handler can be attached yet, so these notifications reach no one.
            ReasonNotDone = "";
            Description = "";
            Hands = "";
            Code = "";
            Option = "";
            IsDone = false;
            LeftNotDone = false;
        }

        /// <summary>
        /// Constructor to initialize a Model instance with details given by a task paper.
        /// </summary>
        /// <param name="description"></param>
        /// <param name="hands">l/ r/ b</param>
        /// <param name="code"></param>
        /// <param name="option"></param>
        /// <param name="reason"></param>
        public GalterenTask(
            String description,
            String hands,
            String code,
            String option,
            String reason = "")
        {
            // Falls back to "" so a null reason is never stored, which keeps ReasonNotDone.Equals
            // in Equals from throwing for a freshly built task.
            ReasonNotDone = reason ?? "";
            Description = description;
            Hands = hands;
            Code = code;
            Option = option;
            IsDone = false;
            LeftNotDone = false;
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// Notify Property Changed Event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property Changed Event Invoker
        /// Raising the event when a property is changed
        /// </summary>
        /// <param name="name"></param>
        protected virtual void OnPropertyChanged(String name)
        {
            // The null-conditional call makes raising the event a no-op while there are no
            // subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion INotifyPropertyChanged

        #region Additional Methods

        /// <summary>
        /// Task as clean slate:
        /// clears the done and left not done flags and the reason
        /// </summary>
        public void ClearTask()
        {
            // Both flags raise PropertyChanged, LeftNotDone first. DoneText and LeftNotDoneText
            // keep their current labels.
            IsDone = LeftNotDone = false;
            ReasonNotDone = "";
        }

        /// <summary>
        /// Updates an instance with the done and left not done
        /// values of an already existing Task
        /// </summary>
        /// <param name="galterenTask"></param>
        public void UpdateTask(GalterenTask galterenTask)
        {
            // Copies only the two flags. Code, the reason and the labels stay as they are, and a
            // null argument throws.
            IsDone = galterenTask.IsDone;
            LeftNotDone = galterenTask.LeftNotDone;
        }

        /// <summary>
        /// Any instance of Galteren.DataEntities.GalterenTask instance,
        /// requires evaluation of the following properties
        /// 1) Code
        /// 2) IsDone
        /// 3) LeftNotDone
        /// 4) ReasonNotDone
        /// Time complexity : Constant
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>bool</returns>
        public override bool Equals(Object obj)
        {
            // Only Code, IsDone, LeftNotDone and ReasonNotDone are compared, so tasks that differ
            // only in Description, Hands or Option count as equal. The exact-type check means an
            // instance of a derived type never equals an GalterenTask.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            else
            {
                GalterenTask galterenTask = (GalterenTask)obj;
                if (Code.Equals(galterenTask.Code))
                {
                    if (IsDone.Equals(galterenTask.IsDone))
                    {
                        // This reads the other task's field directly, which holds the same value
                        // as its LeftNotDone property.
                        if (LeftNotDone.Equals(galterenTask._LeftNotDone))
                        {
                            // The constructors never store a null ReasonNotDone, but the setter
                            // accepts null. A null reason on this instance makes this call throw.
                            return ReasonNotDone.Equals(galterenTask.ReasonNotDone);
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Hash code based on the task code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Equal tasks always share Code, so hashing Code alone is consistent with Equals. Code
            // must not be null here, and the second constructor stores its code argument as given.
            return Code.GetHashCode();
        }

        /// <summary>
        /// String cotaining task detils with Desc, Code and ReasonNotDone
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Description must not be null, because Trim is called on it.
            return "Desc: " + Description.Trim() + ", Code: " + Code + 
                ", ReasonNotDone: " + ReasonNotDone;
        }

        #endregion Additional Methods
    }

}
