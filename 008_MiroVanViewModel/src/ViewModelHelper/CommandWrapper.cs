/*
 * Runs an asynchronous service call that returns a BllResponseDataModel, hands the response to a
 * continuation, and reports the outcome as a MessengerTransmissionModel on MVVM Light's default
 * messenger. WrapperWithProgress sends a Start message before the call and an ending or error
 * message after it on the given token. Wrapper sends only a final message, and only when a token
 * is given. Both methods catch cancellation and other exceptions themselves instead of passing
 * them back to the caller.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Model;

namespace MiroVan.ViewModel.ViewModelHelper
{
    public class CommandWrapper
    {
        /// <summary>
        /// Because the method is async void, callers can't await it, and nothing it throws reaches
        /// them through a task, not even the token check. One model instance is sent, changed and
        /// sent again, so a receiver that keeps the first reference sees its fields change.
        /// </summary>
        public static async void WrapperWithProgress<TResult>(Func<Task<BllResponseDataModel<TResult>>> func, Action<BllResponseDataModel<TResult>> continueAction, string messengerToken, string startTitle = "", string startMessage = "", bool isCancelable = false)
        {
            if (string.IsNullOrEmpty(messengerToken))
            {
                throw new ArgumentNullException("messengerToken");
            }

            var transmissionModel = new MessengerTransmissionModel();
            try
            {
                transmissionModel.ProgressState = ProgressState.Start;
                transmissionModel.ResultState = true;
                transmissionModel.ShowMessage = String.IsNullOrEmpty(startMessage) ? "执行中..." : startMessage;
                transmissionModel.ShowTitle = startTitle;
                if (isCancelable)
                {
                    transmissionModel.IsProgressCanCancel = true;
                }

                // If func is null or returns null (a form that failed validation), no message is
                // sent, so no progress dialog opens that nothing would close.
                var funcResult = func?.Invoke();
                if(funcResult != null)
                {
                    Messenger.Default.Send(transmissionModel, messengerToken);
                    var response = await funcResult;

                    // The continuation runs before the ending message, so if it throws, the catch
                    // block reports ApplicationError instead of Endding.
                    continueAction?.Invoke(response);

                    transmissionModel.ProgressState = ProgressState.Endding;
                    transmissionModel.ResultState = response.Success;
                    transmissionModel.ShowMessage = response.Reason;
                    transmissionModel.ShowTitle = string.Empty;

                    Messenger.Default.Send(transmissionModel, messengerToken);
                }
            }
            catch (Exception ex)
            {
                // Cancellation is reported as Error with ResultState false and an error title.
                // Every other exception becomes ApplicationError with ResultState true.
                if (ex is OperationCanceledException)
                {
                    transmissionModel.ResultState = false;
                    transmissionModel.ShowMessage = ex.Message;
                    transmissionModel.ShowTitle = "应用程序错误";
                    transmissionModel.ProgressState = ProgressState.Error;

                    Messenger.Default.Send(transmissionModel, messengerToken);
                }
                else
                {
                    transmissionModel.ProgressState = ProgressState.ApplicationError;
                    transmissionModel.ResultState = true;
                    transmissionModel.ShowMessage = ex.Message;
                    transmissionModel.ShowTitle = "应用程序异常";

                    Messenger.Default.Send(transmissionModel, messengerToken);
                }
            }
        }

        public static async Task Wrapper<TResult>(Func<Task<BllResponseDataModel<TResult>>> func,
            Action<BllResponseDataModel<TResult>> continueAction = null, string messengerToken = "", string title = "", string message = "")
        {
            var transmissionModel = new MessengerTransmissionModel();
            try
            {
                var funcResult = func?.Invoke();
                if (funcResult != null)
                {
                    var response = await funcResult;
                    continueAction?.Invoke(response);

                    if (!string.IsNullOrEmpty(messengerToken))
                    {
                        transmissionModel.ResultState = response.Success;
                        // A non-empty message replaces the service's Reason text, and the title is
                        // sent as given.
                        transmissionModel.ShowMessage = string.IsNullOrEmpty(message) ? response.Reason : message;
                        transmissionModel.ShowTitle = title;
                        transmissionModel.ProgressState = ProgressState.Endding;

                        Messenger.Default.Send(transmissionModel, messengerToken);
                    }
                }
            }
            catch (Exception ex)
            {
                // Cancellation is dropped silently. Any other exception goes as a plain string to
                // the application's exception-handler token, and no progress message is sent for
                // it.
                if (!(ex is OperationCanceledException))
                {
                    Messenger.Default.Send(ex.Message, ConfigurationHelper.TokenExceptionHandler);
                }
            }
        }
    }
}
