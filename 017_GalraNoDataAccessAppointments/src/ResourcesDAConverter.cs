/*
 * Converts in both directions between the resource type strings "Person", "Place" and "Thing" and
 * the ResourceType enum. ResourcesDataAccess uses it to fill the contract's ResourceType from
 * cached text.
 */
using Contracts = GalraNo.Contract.Appointments;

namespace GalraNo.DataAccess.Appointments
{
    public static class ResourcesDAConverter
    {
        private const string ResourcePerson = "Person";
        private const string ResourcePlace = "Place";
        private const string ResourceThing = "Thing";

        public static Contracts.ResourceType ToResource(string resource)
        {
            if (resource == ResourcePerson)
            {
                return Contracts.ResourceType.Person;
            }
            else if (resource == ResourcePlace)
            {
                return Contracts.ResourceType.Place;
            }
            else if (resource == ResourceThing)
            {
                return Contracts.ResourceType.Thing;
            }
            else
            {
                // Any other string, including null or a different case such as "person", falls
                // back to Person, because string == is ordinal and case-sensitive.
                return Contracts.ResourceType.Person;
            }
        }

        public static string ToString(Contracts.ResourceType resource)
        {
            if (resource == Contracts.ResourceType.Person)
            {
                return ResourcePerson;
            }
            else if (resource == Contracts.ResourceType.Place)
            {
                return ResourcePlace;
            }
            else if (resource == Contracts.ResourceType.Thing)
            {
                return ResourceThing;
            }
            else
            {
                // An enum value outside the three named members also maps to "Person", so the
                // conversion never returns null.
                return ResourcePerson;
            }
        }
    }
}
