extern alias game;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using XElement = game::System.Xml.Linq.XElement;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using ParticleManLibrary;
using ParticleManLibrary.Entities;
using ParticleManLibrary.Entities.Components.Spatial.Physics;
using Xunit;

namespace ParticleManLibrary.Tests
{
    /// <summary>
    /// The game as its host starts it, on one thread of its own (its window and graphics device belong to it),
    /// under the virtual display that the tests run in. Tests hand it work with Run; the window closes with the test process.
    /// </summary>
    public class GameHost
    {
        /// <summary>
        /// Work is never marked complete, so the game thread keeps waiting for more for as long as
        /// the process lives.
        /// </summary>
        private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private readonly Thread thread;
        public TestGame Game { get; private set; }

        public GameHost()
        {
            thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
            // A background thread does not keep the test process alive once the tests are done.
            thread.IsBackground = true;
            thread.Start();
            // The host is built only after the game exists and has run one frame, so every test
            // gets a game that is already set up.
            Run(() => { Game = new TestGame(); Game.RunOneFrame(); });
        }

        /// <summary>
        /// Run waits until the game thread has run the work, so it must not be called from inside
        /// that work: the inner work would queue behind the outer one and never start.
        /// </summary>
        public T Run<T>(Func<T> func)
        {
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                // done is set in finally so the caller wakes even when the work throws; the error
                // is rethrown on the caller's thread, wrapped so that its own stack trace is kept.
                work.Add(() => { try { result = func(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) throw new AggregateException(error);
            return result;
        }

        public void Run(Action action)
        {
            Run(() => { action(); return 0; });
        }
    }

    /// <summary>
    /// Test classes in the Game collection share one GameHost, and xUnit runs them one at a time
    /// rather than in parallel.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameHost>
    {
    }

    /// <summary>
    /// The game with its GameManager in reach: screens are loaded and frames stepped as the game loop does
    /// </summary>
    public class TestGame : ParticleManExEnGame
    {
        public static readonly TimeSpan Frame = TimeSpan.FromMilliseconds(GameUtilities.BaseFrameLength);

        public TestGame() : base(960, 720)
        {
        }

        public GameManager Manager { get { return gameManager; } }

        public MessageManager Messages { get { return Get<MessageManager>(Manager, "messageManager"); } }

        public List<Entity> Entities { get { return Get<List<Entity>>(Manager, "entities"); } }

        public int ScreenNumber { get { return Get<int>(Manager, "screenNumber"); } }

        public bool IsPaused { get { return Get<bool>(Manager, "isPaused"); } }

        /// <summary>
        /// Loads a screen as GoToScreen does, in the next frame
        /// </summary>
        public void Load(int screenNumber)
        {
            Manager.GoToScreen(screenNumber);
            Step(1);
        }

        public void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                // Each frame is one Update and one Draw with the same fixed elapsed time, so a
                // test's outcome does not depend on the real clock.
                Manager.Update(new SimpleGameTime { ElapsedGameTime = Frame });
                Manager.Draw(new SimpleGameTime { ElapsedGameTime = Frame });
            }
        }

        /// <summary>
        /// Steps until the condition holds, at most the given number of frames; true if it held
        /// </summary>
        public bool StepUntil(Func<bool> condition, int frames)
        {
            // The condition is checked before each step and once more at the end: when it holds at
            // once no frame is stepped, and with frames at 0 it is only checked.
            for (int i = 0; i < frames && !condition(); i++)
                Step(1);
            return condition();
        }

        public T Component<T>() where T : Component
        {
            // First throws when no entity has a component of that type.
            return Entities.SelectMany(e => e.Components).OfType<T>().First();
        }

        /// <summary>
        /// Listens to broadcasts of the given types from now on, as a component of the screen would
        /// </summary>
        public Recorder Listen(params MessageType[] types)
        {
            // The new entity shares the game's MessageManager, so only broadcasts sent after this
            // call are recorded.
            return new Recorder(new Entity(Messages), types);
        }

        /// <summary>
        /// Listens to the messages of the given types that the components of the entity holding a T send one another
        /// </summary>
        public Recorder ListenTo<T>(params MessageType[] types) where T : Component
        {
            return new Recorder(Component<T>().Entity, types, true);
        }

        /// <summary>
        /// The physics body of the first component of type T
        /// </summary>
        public Body Body<T>() where T : PhysicsComponent
        {
            return Get<Body>(Component<T>(), "body");
        }

        public static T Get<T>(object owner, string field)
        {
            // GetField does not see private fields declared in a base class, so each type up the
            // chain is asked in turn, and the first match wins.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                // The cast throws when the field holds another type.
                if (info != null) return (T)info.GetValue(owner);
            }
            // A name found on no type throws here rather than giving a default.
            throw new MissingFieldException(owner.GetType().Name, field);
        }
    }

    public class Recorder : Component
    {
        /// <summary>
        /// Messages and broadcasts go into one list, in the order they arrive.
        /// </summary>
        public List<KeyValuePair<MessageType, object>> Received { get; } = new List<KeyValuePair<MessageType, object>>();

        public Recorder(Entity entity, MessageType[] types, bool isMessages = false) : base(entity, new XElement("Component"))
        {
            foreach (MessageType type in types)
            {
                if (isMessages)
                    entity.MessageManager.AddMessageListener(type, this);
                else
                    entity.MessageManager.AddBroadcastListener(type, this);
            }
        }

        public override void ReceiveMessage(MessageType type, object data)
        {
            Received.Add(new KeyValuePair<MessageType, object>(type, data));
        }

        public override void ReceiveBroadcast(MessageType type, object data)
        {
            Received.Add(new KeyValuePair<MessageType, object>(type, data));
        }

        public IEnumerable<object> Data(MessageType type)
        {
            return Received.Where(r => r.Key == type).Select(r => r.Value);
        }
    }
}
