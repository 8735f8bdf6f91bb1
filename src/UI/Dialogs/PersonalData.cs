/*
 * Plain data holder for a name, birthday, age and sex.
 */
namespace Kiss.UI.Dialogs
{
    public class PersonalData
    {
        public string name;
        public long birthday;
        public int age;
        public int sex;
    }
}
