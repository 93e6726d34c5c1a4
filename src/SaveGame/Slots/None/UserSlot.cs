/*
 * Old-format user data, an age and an adult flag, defaulting to zero and false.
 */
namespace SaveGame.Slots.None
{
    [System.Serializable]
    public class UserSlot
    {
        public int age;
        public bool isAdult;

        public UserSlot ()
        {
            age = 0;
            isAdult = false;
        }
    }
}
