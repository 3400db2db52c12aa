/*
 * Carries the validation URL from the meta object of the parsed token JSON.
 */
namespace Dorrilia.Authentication.TokenModel
{
    public class Meta
    {
        public string ValidationUrl { get; set; }
    }
}
