/*
 * Plain data holder for a model: its Guid id, its name and an untyped Version. ToString returns
 * Name.
 */
using System;

namespace Quatavio.Service.Client.BModel
{
    public class Model
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public object Version { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
