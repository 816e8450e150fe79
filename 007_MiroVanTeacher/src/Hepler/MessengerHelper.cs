/*
 * Turns app-wide MessengerTransmissionModel messages sent under a token into MahApps dialogs on a
 * window, or into a plain callback. Each method registers when the element raises Loaded and
 * unregisters on Unloaded, so messages are handled only while it is loaded. The progress variant
 * keeps at most one open progress controller per token in a static dictionary that all windows
 * share. It closes that controller when a later Begin, Finish or None message arrives for the same
 * token. Its handlers run under one static AsyncLock.
 */
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Collections.Concurrent;
using System.Windows;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.AsyncHelp;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.ViewModel.ViewModelHelper;

namespace MiroVan.Teacher.Hepler
{
    /// <summary>
    /// Messenger助手类
    /// </summary>
    public static class MessengerHelper
    {
        /// <summary>
        /// 登记进度对话框Messenger
        /// </summary>
        /// <param name="window"></param>
        /// <param name="token"></param>
        /// <param name="successAction"></param>
        /// <param name="failedAction"></param>
        public static void MessengerProgress(MetroWindow window, string token,
            Action<MetroWindow, MessengerTransmissionModel> successAction,
            Action<MetroWindow, MessengerTransmissionModel> failedAction = null)
        {
            // Registration waits for Loaded and is undone on Unloaded, so a window that is never
            // loaded receives nothing. The token both filters messages and keys the controller
            // dictionary.
            window.Loaded += (sender, args) =>
            {
                Messenger.Default.Register<MessengerTransmissionModel>(window, token, async model =>
                {
                    // The lock is static, so progress messages from every window and token go
                    // through the same AsyncLock. It is released when the using block ends, after
                    // all awaited dialog work.
                    using (var @lock = await AsyncLock.LockAsync())
                    {
                        try
                        {
                            // Begin replaces any dialog already open for this token. For example,
                            // two Begin messages on one token leave only the second dialog
                            // showing.
                            if (model.ProgressState == ProgressState.Begin)
                            {
                                if (_progressDialogControllers.ContainsKey(token))
                                {
                                    _progressDialogControllers.TryRemove(token, out ProgressDialogController oldController);
                                    await oldController.CloseAsync();
                                }

                                var metroDialogSettings = new MetroDialogSettings
                                {
                                    AffirmativeButtonText = "确定",
                                    NegativeButtonText = "取消"
                                };

                                var controller = await DialogManager.ShowProgressAsync(window, model.ShowTitle,
                                    model.ShowMessage, model.IsProgressCanCancel, metroDialogSettings);

                                // The cancel button only appears when IsProgressCanCancel is true,
                                // so the Canceled handler is attached only in that case.
                                if (model.IsProgressCanCancel)
                                    controller.Canceled += (o, eventArgs) =>
                                    {
                                        // The DataContext is read when the user cancels, not when
                                        // the dialog opens. A view model that is not ICancelable
                                        // makes cancel do nothing beyond the dialog's own
                                        // behaviour.
                                        if (window.DataContext is ICancelable cancelable)
                                        {
                                            if (cancelable.CancelCommand.CanExecute(null))
                                                cancelable.CancelCommand.Execute(null);
                                        }
                                    };

                                controller.SetIndeterminate();
                                // The controller is stored only after it is shown and set to
                                // indeterminate, so a later Finish or None for this token can find
                                // it and close it.
                                _progressDialogControllers.TryAdd(token, controller);
                            }
                            else if (model.ProgressState == ProgressState.Finish)
                            {
                                // Finish first closes the progress dialog, then branches on
                                // ResultState.
                                if (_progressDialogControllers.ContainsKey(token))
                                {
                                    _progressDialogControllers.TryRemove(token,
                                        out ProgressDialogController oldController);
                                    await oldController.CloseAsync();
                                }

                                // On failure, failedAction replaces the default message dialog
                                // when one is given. On success successAction has no null check,
                                // so it must be supplied; a null would throw and land in the catch
                                // below.
                                if (!model.ResultState)
                                {
                                    if (failedAction != null) failedAction.Invoke(window, model);
                                    else
                                        await DialogManager.ShowMessageAsync(window, model.ShowTitle, model.ShowMessage,
                                            MessageDialogStyle.Affirmative);
                                }
                                else
                                {
                                    successAction.Invoke(window, model);
                                }
                            }
                            else if (model.ProgressState == ProgressState.None)
                            {
                                // None closes any open progress dialog for the token, then shows
                                // the message as a simple dialog.
                                if (_progressDialogControllers.ContainsKey(token))
                                {
                                    _progressDialogControllers.TryRemove(token,
                                        out ProgressDialogController oldController);
                                    await oldController.CloseAsync();
                                }

                                await DialogManager.ShowMessageAsync(window, model.ShowTitle, model.ShowMessage,
                                    MessageDialogStyle.Affirmative);
                            }
                        }
                        catch (Exception exception)
                        {
                            // Any exception from the steps above is shown as a message dialog with
                            // an empty title, so it does not escape the async handler.
                            await DialogManager.ShowMessageAsync(window, "", exception.Message);
                        }
                    }
                });
            };
            window.Unloaded += (sender, args) => { Messenger.Default.Unregister<MessengerTransmissionModel>(window, token); };
        }

        /// <summary>
        /// 登记对话框Messenger
        /// </summary>
        /// <param name="window"></param>
        /// <param name="token"></param>
        public static void MessengerDialogRegister(MetroWindow window, string token)
        {
            // Same Loaded/Unloaded lifetime as the progress variant, but it takes no lock and
            // tracks no controllers.
            window.Loaded += (sender, args) =>
            {
                Messenger.Default.Register<MessengerTransmissionModel>(window, token, async model =>
                {
                    // A None message is shown only while the window is active and is dropped
                    // otherwise. Every other state always shows its message.
                    if (model.ProgressState == ProgressState.None)
                    {
                        if (window.IsActive)
                            await DialogManager.ShowMessageAsync(window, model.ShowTitle, model.ShowMessage,
                                MessageDialogStyle.Affirmative, new MetroDialogSettings
                                {
                                    AffirmativeButtonText = "确定",
                                    NegativeButtonText = "取消"
                                });
                    }
                    else
                    {
                        await DialogManager.ShowMessageAsync(window, model.ShowTitle, model.ShowMessage,
                            MessageDialogStyle.Affirmative);
                    }
                });
            };
            window.Unloaded += (sender, args) =>
            {
                Messenger.Default.Unregister<MessengerTransmissionModel>(window, token);
            };
        }

        /// <summary>
        /// 登记Messenger
        /// </summary>
        /// <param name="window"></param>
        /// <param name="token"></param>
        /// <param name="action"></param>
        public static void MessengerRegister(FrameworkElement window, string token, Action<MessengerTransmissionModel> action)
        {
            MessengerRegister<MessengerTransmissionModel>(window, token, action);
        }

        /// <summary>
        /// 登记Messenger（消息类型为 T）
        /// </summary>
        public static void MessengerRegister<T>(this FrameworkElement window, string token, Action<T> action)
        {
            // Accepts any FrameworkElement, so pages can use it too. A null action makes each
            // message a no-op.
            window.Loaded += (sender, args) =>
            {
                Messenger.Default.Register<T>(window, token, (model) =>
                {
                    action?.Invoke(model);
                });
            };
            window.Unloaded += (sender, args) => { Messenger.Default.Unregister<T>(window, token); };
        }

        /// <summary>
        /// 进度对话框控制器，存储一个进度
        /// </summary>
        private static ConcurrentDictionary<string, ProgressDialogController> _progressDialogControllers =
            new ConcurrentDictionary<string, ProgressDialogController>();

        /// <summary>
        /// 异步锁
        /// </summary>
        private static readonly AsyncLock AsyncLock = new AsyncLock();
    }
}
