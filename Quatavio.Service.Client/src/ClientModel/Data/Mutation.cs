/*
 * A Query extended with Before and After value arrays; AddBefore and AddAfter replace each array
 * rather than appending to it.
 */
namespace Quatavio.Service.Client.ClientModel.Data
{
    public class Mutation : Query
    {
        public object[] Before { get; set; }
        public object[] After { get; set; }

        public void AddBefore(object[] before)
        {
            Before = before;
        }

        public void AddAfter(object[] after)
        {
            After = after;
        }
    }

}
