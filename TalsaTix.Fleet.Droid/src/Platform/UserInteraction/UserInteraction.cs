/*
 * Shows Android dialogs, custom toasts, external links and a short vibration behind the
 * IUserInteraction contract. The dialog methods post their work to
 * Application.SynchronizationContext, so they can be called from any thread and return before the
 * dialog appears. Inside the post they read CurrentActivity, build a non-cancelable AppCompat
 * AlertDialog and report the chosen button through a callback. The callback overloads hold the
 * logic: the simpler overloads adapt a narrower callback onto them, and each Async method passes a
 * TaskCompletionSource's SetResult in as that callback and returns its Task.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.App;

using TalsaTix.Fleet.Utilities;
using TalsaTix.Fleet.Utilities.Platform.UserInteraction;

using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android;

using Xamarin.Essentials;

using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Color = Android.Graphics.Color;

namespace TalsaTix.Fleet.Droid.Platform.UserInteraction
{
    using System = global::System;
    using Application = Android.App.Application;
    public class UserInteraction : IUserInteraction
    {
        /// <summary>
        /// Resolved anew on every read, so it reflects whichever activity is on top at that moment
        /// and may be null. The posted lambdas read it when they run, not when the method was
        /// called.
        /// </summary>
        protected Activity CurrentActivity =>
            Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        public void Confirm(string message, Action okClicked, string title, string okButton, string cancelButton)
        {
            // Forwards to the bool-answer overload, so okClicked runs only for a positive answer
            // and cancel does nothing.
            Confirm(message,
                    confirmed =>
                    {
                        if (confirmed)
                        {
                            okClicked();
                        }
                    },
                    title,
                    okButton,
                    cancelButton);
        }

        public void Confirm(string message,
                            Action<bool> answer,
                            string title,
                            string okButton,
                            string cancelButton,
                            Action okClicked = null,
                            Action cancelClicked = null)
        {
            // Post queues the lambda on the main thread and returns at once, and the answer
            // arrives later from a button tap.
            Application.SynchronizationContext.Post(
                _ =>
                {
                    if (CurrentActivity == null)
                    {
                        // With no top activity, no dialog appears and answer gets false right
                        // away, so ConfirmAsync still completes.
                        answer?.Invoke(false);
                        return;
                    }
                    // SetCancelable(false) blocks dismissal by back press or an outside tap, so
                    // the dialog is closed by one of its two buttons, each of which calls answer.
                    new AlertDialog.Builder(CurrentActivity)
                        .SetMessage(message)
                        .SetTitle(title)
                        .SetPositiveButton(okButton, (a, b) =>
                        {
                            // okClicked runs before answer, so its side effects happen before an
                            // awaiting ConfirmAsync caller sees true.
                            okClicked?.Invoke();
                            answer?.Invoke(true);
                        })
                        .SetNegativeButton(cancelButton, (a, b) =>
                        {
                            cancelClicked?.Invoke();
                            answer?.Invoke(false);
                        })
                        .SetCancelable(false)
                        .Show();
                },
                null);
        }

        public System.Threading.Tasks.Task<bool> ConfirmAsync(string message,
                                                              string title,
                                                              string okButton,
                                                              string cancelButton,
                                                              Action okClicked = null,
                                                              Action cancelClicked = null)
        {
            var tcs = new System.Threading.Tasks.TaskCompletionSource<bool>();
            // tcs.SetResult serves as the answer callback, so the task resolves to the chosen
            // button, or to false when no activity is present. okClicked and cancelClicked still
            // run before it.
            Confirm(message, tcs.SetResult, title, okButton, cancelButton, okClicked, cancelClicked);
            return tcs.Task;
        }

        public void ConfirmThreeButtons(string message,
                                        Action<ConfirmThreeButtonsResponse> answer,
                                        string title,
                                        string positive,
                                        string negative,
                                        string neutral)
        {
            Application.SynchronizationContext.Post(
                _ =>
                {
                    // Unlike Confirm, answer is not called when no activity exists, so a
                    // ConfirmThreeButtonsAsync task stays pending in that case.
                    if (CurrentActivity == null)
                    {
                        return;
                    }
                    // Each of the three buttons maps one-to-one onto a ConfirmThreeButtonsResponse
                    // value, and because the dialog can't be cancelled, a button tap is what
                    // resolves it.
                    new AlertDialog.Builder(CurrentActivity)
                        .SetMessage(message)
                        .SetTitle(title)
                        .SetPositiveButton(positive, (a, b) =>
                        {
                            answer?.Invoke(ConfirmThreeButtonsResponse.Positive);
                        })
                        .SetNegativeButton(negative, (a, b) =>
                        {
                            answer?.Invoke(ConfirmThreeButtonsResponse.Negative);
                        })
                        .SetNeutralButton(neutral, (a, b) =>
                        {
                            answer?.Invoke(ConfirmThreeButtonsResponse.Neutral);
                        })
                        .SetCancelable(false)
                        .Show();
                },
                null);
        }

        public System.Threading.Tasks.Task<ConfirmThreeButtonsResponse> ConfirmThreeButtonsAsync(string message,
                                                                                                  string title,
                                                                                                  string positive,
                                                                                                  string negative,
                                                                                                  string neutral)
        {
            var tcs = new System.Threading.Tasks.TaskCompletionSource<ConfirmThreeButtonsResponse>();
            // SetResult doubles as the answer callback, so the returned task completes when a
            // button is tapped.
            ConfirmThreeButtons(message, tcs.SetResult, title, positive, negative, neutral);
            return tcs.Task;
        }

        public void Alert(string message, Action done, string title, string okButton)
        {
            Application.SynchronizationContext.Post(
                _ =>
                {
                    if (CurrentActivity == null)
                    {
                        // done still runs without an activity, so AlertAsync completes even when
                        // nothing was shown.
                        done?.Invoke();
                        return;
                    }
                    new AlertDialog.Builder(CurrentActivity)
                        .SetMessage(message)
                        .SetTitle(title)
                        .SetPositiveButton(okButton, (a, b) =>
                        {
                            done?.Invoke();
                        })
                        .SetCancelable(false)
                        .Show();
                },
                null);
        }

        public System.Threading.Tasks.Task AlertAsync(string message,
                                                      string title,
                                                      string okButton)
        {
            var tcs = new System.Threading.Tasks.TaskCompletionSource<object>();
            // The non-generic Task comes from a TaskCompletionSource<object>, and null only marks
            // completion.
            Alert(message, () => tcs.SetResult(null), title, okButton);
            return tcs.Task;
        }

        public void Input(string message,
                          Action<string> okClicked,
                          string placeholder,
                          string title,
                          string okButton,
                          string cancelButton,
                          string initialText)
        {
            // Forwards to the (bool, string) overload: okClicked gets the typed text only when OK
            // is tapped, and cancel is ignored.
            Input(message, (ok, text) =>
            {
                if (ok)
                {
                    okClicked(text);
                }
            }, placeholder, title, okButton, cancelButton, initialText);
        }

        /// <summary>
        /// Gets input from the user.
        /// </summary>
        /// <param name="message">Message to display. Can be blank.</param>
        /// <param name="answer">Response</param>
        /// <param name="placeholder">Placeholder ot display if input is empty.</param>
        /// <param name="title">Title of the dialog.</param>
        /// <param name="okButton">Text of the OK button.</param>
        /// <param name="cancelButton">Text of the Cancel button.</param>
        /// <param name="initialText">Initial text</param>
        public void Input(string message,
                          Action<bool, string> answer,
                          string placeholder,
                          string title,
                          string okButton,
                          string cancelButton,
                          string initialText)
        {
            Application.SynchronizationContext.Post(
                _ =>
                {
                    if (CurrentActivity == null)
                    {
                        // As in ConfirmThreeButtons, a missing activity returns without calling
                        // answer, so InputAsync does not complete.
                        return;
                    }
                    // A new EditText is made for each dialog: placeholder shows as the hint while
                    // the field is empty, and initialText starts in the field.
                    var input = new EditText(CurrentActivity)
                    {
                        Hint = placeholder,
                        Text = initialText
                    };
                    new AlertDialog.Builder(CurrentActivity)
                        .SetMessage(message)
                        .SetTitle(title)
                        .SetView(input)
                        .SetPositiveButton(okButton, (a, b) =>
                        {
                            // input.Text is read at tap time, so the answer carries what the user
                            // typed.
                            answer?.Invoke(true, input.Text);
                        })
                        .SetNegativeButton(cancelButton, (a, b) =>
                        {
                            // Cancel also passes the current text, together with false.
                            answer?.Invoke(false, input.Text);
                        })
                        .SetCancelable(false)
                        .Show();
                },
                null);
        }

        public System.Threading.Tasks.Task<InputResponse> InputAsync(string message,
                                                                     string placeholder,
                                                                     string title,
                                                                     string okButton,
                                                                     string cancelButton,
                                                                     string initialText)
        {
            var tcs = new System.Threading.Tasks.TaskCompletionSource<InputResponse>();
            // Packs the ok flag and the text into one InputResponse as the task's result.
            Input(message, (ok, text) => tcs.SetResult(new InputResponse { Ok = ok, Text = text }),
                  placeholder, title, okButton, cancelButton, initialText);


            return tcs.Task;
        }

        public void ToastAlert(string message, int duration = 4000)
        {
            // duration only chooses a toast length and is not used as milliseconds: 3000 gives
            // Short, while 4000 or 10000 give Long.
            var toastLength = duration < 4000 ?
                              ToastLength.Short :
                              ToastLength.Long;
            Android.App.Application.SynchronizationContext.Post(
                _ =>
                {
                    // The custom toast layout is inflated from the application context, and its
                    // message text and success background are set before the activity check.
                    var inflater = (LayoutInflater)Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService);
                    var view = inflater.Inflate(Resource.Layout.toast, null);
                    var messageView = view.FindViewById<TextView>(Resource.Id.message);
                    messageView.Text = message;
                    var base_layout = view.FindViewById<LinearLayout>(Resource.Id.base_layout);
                    base_layout.SetBackgroundResource(Resource.Drawable.toast_sucess_bg);
                    // Without a top activity the inflated view is dropped and nothing shows.
                    if (CurrentActivity != null)
                    {
                        // MakeText builds the toast, and then its View is replaced by the custom
                        // layout, placed at the bottom centre and raised by 100 pixels.
                        var toast = Toast.MakeText(CurrentActivity, message, toastLength);
                        toast.SetGravity(GravityFlags.Bottom | GravityFlags.CenterHorizontal, 0, 100);
                        toast.View = view;
                        toast.Show();
                    }

                },
                null);
        }

        /// <summary>
        /// Follows the same steps as ToastAlert, but uses the error background and places the toast
        /// at the top, 100 pixels down.
        /// </summary>
        public void ToastErrorAlert(string message, int duration = 4000)
        {
            var toastLength = duration < 4000 ?
                              ToastLength.Short :
                              ToastLength.Long;
            Android.App.Application.SynchronizationContext.Post(
                _ =>
                {
                    var inflater = (LayoutInflater)Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService);
                    var view = inflater.Inflate(Resource.Layout.toast, null);
                    var messageView = view.FindViewById<TextView>(Resource.Id.message);
                    messageView.Text = message;
                    var base_layout = view.FindViewById<LinearLayout>(Resource.Id.base_layout);
                    base_layout.SetBackgroundResource(Resource.Drawable.toast_error_bg);
                    if (CurrentActivity != null)
                    {
                        var toast = Toast.MakeText(CurrentActivity, message, toastLength);
                        toast.SetGravity(GravityFlags.Top | GravityFlags.CenterHorizontal, 0, 100);
                        toast.View = view;
                        toast.Show();
                    }

                },
                null);
        }

        public void OpenLink(string url)
        {
            // ACTION_VIEW with the parsed URI lets the system choose which app opens it.
            var uri = Android.Net.Uri.Parse(url);
            var intent = new Intent(Intent.ActionView);
            intent.SetData(uri);
            // Started from the application context, so the activity needs a task of its own.
            intent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }

        public void Vibrate()
        {
            // On API 26 and later, a VibrationEffect one-shot gives 50 ms at amplitude 2 on the
            // 1–255 scale. Older versions fall back to Vibrate(long) for 50 ms at the default
            // strength.
            var vibrator = (Vibrator)CurrentActivity.GetSystemService(Android.Content.Context.VibratorService);
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                vibrator.Vibrate(VibrationEffect.CreateOneShot(50, 2));
            }
            else
            {
                vibrator.Vibrate(50);
            }
        }
    }
}
