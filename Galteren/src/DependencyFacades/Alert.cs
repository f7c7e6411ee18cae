using Galteren.TestingFacade;       
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Galteren.DependencyFacades
{
    /// <summary>
    /// Front for app pop-ups. Basic alerts use the page's DisplayAlert. Advanced alerts are tracked
    /// in a list so code can dismiss them from outside.
    /// </summary>
    public static class Alert
    {
        /// <summary>
        /// BackingFactory may swap the given implementation, so tests can stand in their own.
        /// </summary>
        private static readonly IAlertBasic backingAlertBasic = BackingFactory.Create<IAlertBasic>(new XamarinAlertBasic());
        private static readonly IAlertAdvanced backingAlertAdvanced = BackingFactory.Create<IAlertAdvanced>(new CustomAlertAdvanced());
        private static IList<IDAlert> advancedPromptList = new List<IDAlert>();

        /// <summary>
        /// Each Dismiss lets the awaiting ShowAdvancedPrompt finish and remove its entry, so the
        /// loop walks a copy of the list.
        /// </summary>
        public static void DismissAllAdvancedPrompts()                { foreach (var idAlert in new List<IDAlert>(advancedPromptList)) { idAlert.Alert.Dismiss(); } }
        /// <summary>
        /// Throws on a null id. Every alert with a matching id is dismissed, so duplicate ids close
        /// together.
        /// </summary>
        public static void DismissAdvancedPromptByID(string id)       { foreach (var idAlert in advancedPromptList) { if ( id.Equals( idAlert.Id) ) { idAlert.Alert.Dismiss(); } } }

        public class PromptOptions
        {
            public PromptOptions()
            {
            }
        }

        /* DisplayAlert, with a Button (Title, Message, and option to Acknowledge/Execute).
         * In simple terms, a pop-up that requires that you interact with it the first time,
         * and then goes away.
        */
        public static async Task Notify(string title, string content, string ok = "OK")
        {
            await backingAlertBasic.Notify(title, content, ok);
        }

        /*
         * DisplayAlert, with a Button (Title, Message, and option to Acknowledge/Execute) and Back (cancel/escape).
         * In simple terms, a pop-up that requires that you interact with it the first time,
         * and then goes away.
        */
        public static async Task<bool> Prompt(string title, string content, string yesOption, string noOption)
        {
            return await backingAlertBasic.Prompt(title, content, yesOption, noOption);
        }


        /// <summary>
        /// Like Notify, but tracked so it can be closed by id or with DismissAllAdvancedPrompts.
        /// </summary>
        public static async Task NotifyDismissible(string title, string content, string ok = "OK", string id = null)
        {
            await ShowAdvancedPrompt(title, content, ok, null, null, id);
        }

        public static async Task<bool> PromptDismissible(string title, string content, string yesOption, string noOption, string id = null)
        {
            return await ShowAdvancedPrompt(title, content, yesOption, noOption, null, id);
        }

        /*
         * DisplayAlert, with a Button (Title, Message, and option to Acknowledge/Execute) and Back (cancel/escape). 
         * Plus the ability to dismiss/close the alert anytime you need.
        */

        private static async Task<bool> ShowAdvancedPrompt(string title, string content, string yesOption = "OK", string noOption = null, PromptOptions promptOptions = null, string id = null)
        {
            // Registered before it is configured and shown, so a dismiss request made while it is
            // on screen can find it.
            IAlert alert = backingAlertAdvanced.Create();
            IDAlert idAlert = RegisterAlert(alert, id);

            backingAlertAdvanced.Configure(title, content, yesOption, noOption, promptOptions, alert);
            // Unregistration happens only after this returns. If PromptResponse throws, the entry
            // stays in the list.
            bool answer = await backingAlertAdvanced.PromptResponse(alert);

            UnregisterAlert(idAlert);
            return answer;
        }

        private static IDAlert RegisterAlert(IAlert alert, string id)
        {
            // The id may be null. Such alerts can only be closed with DismissAllAdvancedPrompts.
            var idAlert = new IDAlert() { Alert = alert, Id = id };
            advancedPromptList.Add(idAlert);
            return idAlert;
        }
        private static void UnregisterAlert(IDAlert idAlert)
        {
            advancedPromptList.Remove(idAlert);
        }
        private static void SetPromptOptions(IAlert alert, PromptOptions promptOptions)
        {
            if (promptOptions != null)
            {
                alert.SetPromptOptions(promptOptions);
            }
        }

        internal class IDAlert
        {
            public IAlert Alert;
            public string Id;
        }
    }

    internal class XamarinAlertBasic : IAlertBasic
    {
        async Task IAlertBasic.Notify(string title, string content, string yesOption)
        {
            // Needs Application.Current.MainPage to already exist.
            await Application.Current.MainPage.DisplayAlert(title, content, yesOption);
        }
        async Task<bool> IAlertBasic.Prompt(string title, string content, string yesOption, string noOption)
        {
            return await Application.Current.MainPage.DisplayAlert(title, content, yesOption, noOption);
        }
    }

    internal class CustomAlertAdvanced : IAlertAdvanced
    {
        IAlert IAlertAdvanced.Create()
        {
            // A platform IAlert must be registered with DependencyService, or Get returns null and
            // this throws.
            return DependencyService.Get<IAlert>().Create();
        }
        void IAlertAdvanced.Configure(string title, string content, string yesOption, string noOption, Alert.PromptOptions promptOptions, IAlert alert)
        {
            alert.SetTitle(title);
            alert.SetContent(content);
            alert.SetUserOptions(yesOption, noOption);

            SetPromptOptions(alert, promptOptions);
        }

        async Task<bool> IAlertAdvanced.PromptResponse(IAlert alert)
        {
            return await alert.PromptResponse();
        }
        private static void SetPromptOptions(IAlert alert, Alert.PromptOptions promptOptions)
        {
            if (promptOptions != null)
            {
                alert.SetPromptOptions(promptOptions);
            }
        }
    }
}
