/*
 * Models a server room whose state starts with no alarm and temperature 65 and changes only
 * through SetOnFire; ownership is checked against a fixed name list.
 */
namespace CustomPolicy.Authorization.Resources
{
    public class ServerRoom
    {
        private bool _smokeDetectorAlarm = false;
        private int _temperature = 65;
        private string _name = string.Empty;
        private string[] _owners = { "Fred", "Sam", "Sally" };
        public ServerRoom(string Name)
        {
            _name = Name;
        }

        public string Name { get { return _name; } }

        public bool SmokeDetectorAlarm { get { return _smokeDetectorAlarm; } }

        public int CurrentTemperature  { get { return _temperature; } }

        /// <summary>
        /// Raises the alarm and the temperature together; this class offers no way to reset either.
        /// </summary>
        public void SetOnFire()
        {
            _smokeDetectorAlarm = true;
            _temperature = 400;
        }
        /// <summary>
        /// Uses an exact, case-sensitive comparison, so a null or differently cased name returns
        /// false.
        /// </summary>
        public bool IsOwner(string userName)
        {
            foreach (var person in _owners)
            {
                if (person == userName)
                    return true;
            }
            return false;
        }
    }

}
