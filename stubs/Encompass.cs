// Stand-in for the Encompass ECS library, which no package registry here serves. Written from
// the calls the game makes: engines run in an order where each sender of a message type comes
// before each receiver of it (otherwise the order they were added), reads see the components as
// they stood when World.Update began, and writes, removals and destroys land, in the order called,
// after the last engine. Messages live for one Update.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Encompass
{
    public interface IComponent { }

    public interface IMessage { }

    public struct Entity : IEquatable<Entity>
    {
        public int ID { get; }

        internal Entity(int id) { ID = id; }

        public bool Equals(Entity other) => ID == other.ID;
        public override bool Equals(object obj) => obj is Entity other && Equals(other);
        public override int GetHashCode() => ID;
        public static bool operator ==(Entity a, Entity b) => a.ID == b.ID;
        public static bool operator !=(Entity a, Entity b) => a.ID != b.ID;
    }

    public abstract class TypesAttribute : Attribute
    {
        public Type[] Types { get; }
        protected TypesAttribute(Type[] types) { Types = types; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ReadsAttribute : TypesAttribute { public ReadsAttribute(params Type[] types) : base(types) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class WritesAttribute : TypesAttribute { public WritesAttribute(params Type[] types) : base(types) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ReceivesAttribute : TypesAttribute { public ReceivesAttribute(params Type[] types) : base(types) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class SendsAttribute : TypesAttribute { public SendsAttribute(params Type[] types) : base(types) { } }

    /// <summary>
    /// Components and messages of one world, shared by its engines and renderers.
    /// </summary>
    internal class WorldState
    {
        readonly int capacity;
        int nextID;
        readonly Queue<int> freeIDs = new Queue<int>();
        readonly HashSet<int> live = new HashSet<int>();
        readonly Dictionary<Type, IDictionary> components = new Dictionary<Type, IDictionary>();
        readonly Dictionary<Type, IList> messages = new Dictionary<Type, IList>();
        readonly List<System.Action> pending = new List<System.Action>();

        public WorldState(int capacity) { this.capacity = capacity; }

        public Entity CreateEntity()
        {
            if (live.Count >= capacity) throw new InvalidOperationException("entity capacity " + capacity + " reached");
            var id = freeIDs.Count > 0 ? freeIDs.Dequeue() : nextID++;
            live.Add(id);
            return new Entity(id);
        }

        public Dictionary<Entity, T> Store<T>() where T : struct
        {
            if (!components.TryGetValue(typeof(T), out var store))
            {
                store = new Dictionary<Entity, T>();
                components.Add(typeof(T), store);
            }
            return (Dictionary<Entity, T>)store;
        }

        public void Set<T>(Entity entity, T component) where T : struct
        {
            if (live.Contains(entity.ID)) Store<T>()[entity] = component;
        }

        public void Remove<T>(Entity entity) where T : struct => Store<T>().Remove(entity);

        public void Destroy(Entity entity)
        {
            foreach (IDictionary store in components.Values) store.Remove(entity);
            if (live.Remove(entity.ID)) freeIDs.Enqueue(entity.ID);
        }

        public void Defer(System.Action write) => pending.Add(write);

        public void Send<T>(T message) where T : struct
        {
            if (!messages.TryGetValue(typeof(T), out var list))
            {
                list = new List<T>();
                messages.Add(typeof(T), list);
            }
            ((List<T>)list).Add(message);
        }

        public List<T> Messages<T>() where T : struct =>
            messages.TryGetValue(typeof(T), out var list) ? (List<T>)list : new List<T>();

        /// <summary>
        /// Ends an Update: the deferred writes land in the order called (a destroyed entity takes
        /// no more until its ID is handed out again), and all messages are dropped.
        /// </summary>
        public void EndFrame()
        {
            foreach (var write in pending) write();
            pending.Clear();
            foreach (var list in messages.Values) list.Clear();
        }
    }

    /// <summary>
    /// The reads that engines and renderers share.
    /// </summary>
    public abstract class WorldReader
    {
        internal WorldState state;

        protected bool SomeComponent<T>() where T : struct, IComponent => state.Store<T>().Count > 0;

        protected T ReadComponent<T>() where T : struct, IComponent => ReadComponentIncludingEntity<T>().Item1;

        protected IEnumerable<T> ReadComponents<T>() where T : struct, IComponent => state.Store<T>().Values;

        protected (T, Entity entity) ReadComponentIncludingEntity<T>() where T : struct, IComponent
        {
            var first = state.Store<T>().First();
            return (first.Value, first.Key);
        }

        protected IEnumerable<(T, Entity)> ReadComponentsIncludingEntity<T>() where T : struct, IComponent =>
            state.Store<T>().Select(pair => (pair.Value, pair.Key));

        protected T GetComponent<T>(Entity entity) where T : struct, IComponent => state.Store<T>()[entity];

        protected bool HasComponent<T>(Entity entity) where T : struct, IComponent => state.Store<T>().ContainsKey(entity);
    }

    public abstract class Engine : WorldReader
    {
        public abstract void Update(double dt);

        protected Entity CreateEntity() => state.CreateEntity();

        protected void SetComponent<T>(Entity entity, T component) where T : struct, IComponent =>
            state.Defer(() => state.Set(entity, component));

        protected void RemoveComponent<T>(Entity entity) where T : struct, IComponent =>
            state.Defer(() => state.Remove<T>(entity));

        protected void Destroy(Entity entity) => state.Defer(() => state.Destroy(entity));

        protected void SendMessage<T>(T message) where T : struct, IMessage => state.Send(message);

        protected bool SomeMessage<T>() where T : struct, IMessage => state.Messages<T>().Count > 0;

        protected T ReadMessage<T>() where T : struct, IMessage => state.Messages<T>().First();

        protected IEnumerable<T> ReadMessages<T>() where T : struct, IMessage => state.Messages<T>();
    }

    public abstract class GeneralRenderer : WorldReader
    {
        public abstract void Render();
    }

    public class World
    {
        internal readonly WorldState state;
        readonly List<Engine> engines;
        readonly List<GeneralRenderer> renderers;

        internal World(WorldState state, List<Engine> engines, List<GeneralRenderer> renderers)
        {
            this.state = state;
            this.engines = engines;
            this.renderers = renderers;
        }

        public void Update(double dt)
        {
            foreach (var engine in engines) engine.Update(dt);
            state.EndFrame();
        }

        public void Draw()
        {
            foreach (var renderer in renderers) renderer.Render();
        }
    }

    public class WorldBuilder
    {
        readonly WorldState state;
        readonly List<Engine> engines = new List<Engine>();
        readonly List<(GeneralRenderer renderer, int layer)> renderers = new List<(GeneralRenderer, int)>();

        public WorldBuilder(int entityCapacity) { state = new WorldState(entityCapacity); }

        public T AddEngine<T>(T engine) where T : Engine
        {
            engine.state = state;
            engines.Add(engine);
            return engine;
        }

        public T AddGeneralRenderer<T>(T renderer, int layer) where T : GeneralRenderer
        {
            renderer.state = state;
            renderers.Add((renderer, layer));
            return renderer;
        }

        public Entity CreateEntity() => state.CreateEntity();

        public void SetComponent<T>(Entity entity, T component) where T : struct, IComponent => state.Set(entity, component);

        public void SendMessage<T>(T message) where T : struct, IMessage => state.Send(message);

        public World Build()
        {
            return new World(state, OrderEngines(), renderers.OrderBy(r => r.layer).Select(r => r.renderer).ToList());
        }

        static IEnumerable<Type> Declared<TAttribute>(Engine engine) where TAttribute : TypesAttribute =>
            engine.GetType().GetCustomAttributes<TAttribute>().SelectMany(a => a.Types);

        /// <summary>
        /// Takes, each time, the first added engine whose senders have all been placed.
        /// </summary>
        List<Engine> OrderEngines()
        {
            var sends = engines.ToDictionary(e => e, e => new HashSet<Type>(Declared<SendsAttribute>(e)));
            var waitsFor = engines.ToDictionary(e => e, e => Declared<ReceivesAttribute>(e)
                .SelectMany(message => engines.Where(sender => sender != e && sends[sender].Contains(message)))
                .ToHashSet());
            var ordered = new List<Engine>();
            while (ordered.Count < engines.Count)
            {
                var next = engines.FirstOrDefault(e => !ordered.Contains(e) && waitsFor[e].All(ordered.Contains));
                if (next == null) throw new InvalidOperationException("the engines' messages form a cycle");
                ordered.Add(next);
            }
            return ordered;
        }
    }
}
