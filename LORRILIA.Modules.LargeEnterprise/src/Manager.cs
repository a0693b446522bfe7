/*
 * Wraps a Runner and forwards each call to it unchanged, so callers get logo, title, available
 * items and custom actions through one object.
 */
using Newtonsoft.Json.Linq;

namespace LORRILIA.Modules.LargeEnterprise
{
    public class Manager
    {
        private Runner _leRunner;

        private Manager(Runner runner)
        {
            _leRunner = runner;
        }

        /// <summary>
        /// Null or no argument builds a default Runner; as Runner's methods are virtual, a subclass
        /// can replace their results.
        /// </summary>
        public static Manager Create(Runner runner = null)
        {
            var manager = new Manager(runner ?? new Runner());
            return manager;
        }

        public JObject GetAvailableItems()
        {
            return _leRunner.GetAvailableItems();
        }

        public JObject GetCustomLogo()
        {
            return _leRunner.GetCustomLogo();
        }

        public JObject GetCustomTitle()
        {
            return _leRunner.GetCustomTitle();
        }

        public bool GetCustomActions(out JObject jsonReturn)
        {
            return _leRunner.GetCustomActions(out jsonReturn);
        }
    }
}
