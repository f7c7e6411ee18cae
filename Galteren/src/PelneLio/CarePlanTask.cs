/*
 * Two plain data holders for care plan task fields; neither class has any logic or validation.
 */
using System;
using Galteren.Utility;

namespace Galteren.PelneLio
{
    public class CarePlanTask
    {
        public String Name { get; set; }
        public String Code { get; set; }
        public String TaskDescription { get; set; }
        public String ReasonNotDone { get; set; }
    }

    public class CarePlanTaskCompleted
    {
        public String Name { get; set; }
        public String Code { get; set; }
        public String TaskDescription { get; set; }
        /// <summary>
        /// Resp is the only member CarePlanTask lacks; the other four properties match by name.
        /// </summary>
        public String Resp { get; set; }
        public String ReasonNotDone { get; set; }
    }
}
