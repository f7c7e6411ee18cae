/*
 * Declares alert abstractions at three levels: IAlert is configured through setters, built with
 * Create and answered through PromptResponse, which yields a bool; IAlertBasic wraps a whole
 * notification or yes/no prompt in one awaited call; IAlertAdvanced creates and configures an
 * IAlert and then awaits its response.
 */
using System.Threading.Tasks;

namespace Galteren.DependencyFacades
{
    public interface IAlert
    {
        void SetTitle(string title);
        void SetContent(string content);
        void SetUserOptions(string affirmativeOption, string negativeOption);
        void SetPromptOptions(Alert.PromptOptions promptOptions);
        IAlert Create();
        Task<bool> PromptResponse();
        void Dismiss();
    }
    internal interface IAlertBasic
    {
        Task Notify(string title, string content, string yesOption);
        Task<bool> Prompt(string title, string content, string yesOption, string noOption);
    }
    internal interface IAlertAdvanced
    {
        IAlert Create();
        void Configure(string title, string content, string yesOption, string noOption,
            Alert.PromptOptions promptOptions, IAlert alert);
        Task<bool> PromptResponse(IAlert alert);
    }
}
