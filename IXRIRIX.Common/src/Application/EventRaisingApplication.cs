/*
 * Application object that runs soft-restart and end requests on the UI context and raises the
 * matching callback there, if one is set.
 */
using System;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Application {
    public class EventRaisingApplication : IApplication {
        public Action OnSoftRestart { get; set; }
        public Action OnEnd { get; set; }

        public void SoftRestart() {
            // The restart number is incremented before OnSoftRestart runs, so handlers see the new
            // value.
            UiContext.Execute(() => {
                UcEnvironment.RestartNumber++;
                OnSoftRestart?.Invoke();
            });
        }
        public void End() {
         UiContext.Execute(() => {
         OnEnd?.Invoke();
         });

            }

        }

    }
