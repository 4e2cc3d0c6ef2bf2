/*
 * Id and display-name pair returned by the user list query.
 */
namespace Localizzacion
{
    public class User
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
    }
}
