namespace BrariVan.Synapse.StateMachine
{
    /// <summary>
    /// A named edge of a state machine; two transitions are the same edge only when they are the same object.
    /// </summary>
    public sealed class Transition
    {
        public Transition(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
