using System;
using System.Linq;

namespace LorlaRix
{
    // I want an enum of types but without giving up the ability to use it as an int
    // so classes will suffice.
    // use this for System state handling
    public struct GameState
    {
	    /// <summary>
	    /// Equality and hashing compare only the stored int. Two different names whose hashes
	    /// collide count as the same state. default(GameState) has hash 0, which differs from None.
	    /// </summary>
	    public static GameState None = new GameState("None");


        #region public Constructors
	    public GameState(int hashCode)
	    {
		    mHashCode = hashCode;
	    }
	    /// <summary>
	    /// A null name throws. String hash codes are not guaranteed to match across processes or
	    /// runtimes, so compare states only within one run and do not save HashCode.
	    /// </summary>
	    public GameState(string stringToHash)
	    {
		    mHashCode = stringToHash.GetHashCode();
	    }
        #endregion

	    public int HashCode
	    {
		    get {return mHashCode;}
	    }

	    #region Operators
	    public static bool operator ==(GameState LHS, GameState RHS)
	    {
		    return LHS.HashCode == RHS.HashCode;
	    }

	    public static bool operator !=(GameState LHS, GameState RHS)
	    {
		    return LHS.HashCode != RHS.HashCode;
	    }
	    #endregion


	    public override bool Equals(object obj)
	    {
		    // Only a boxed GameState with the same hash is equal. A GameStateSwitch built from the
		    // same name is not.
		    if (obj is GameState && (GameState)(obj) == this)
		    {
			    return true;
		    }
		    return false;
	    }

	    public override int GetHashCode()
	    {
		    return this.HashCode;
	    }

	    #region private fields
	    private int mHashCode;
	    #endregion


    }
    // use this for indicating a transition to another game state.
    // for instance, going from Awake to Sleep, must make this transition,
    // and both states must know that the transition is supported.
    public struct GameStateSwitch
    {
        /// <summary>
        /// Built the same way as GameState but as a separate type, so a state and a switch are
        /// never equal through Equals.
        /// </summary>
        public static GameStateSwitch None = new GameStateSwitch("None");


        #region public Constructors
        public GameStateSwitch(int hashCode)
        {
            mHashCode = hashCode;
        }
        public GameStateSwitch(string stringToHash)
        {
            mHashCode = stringToHash.GetHashCode();
        }
        #endregion

        public int HashCode
        {
            get { return mHashCode; }
        }

        #region Operators
        public static bool operator ==(GameStateSwitch LHS, GameStateSwitch RHS)
        {
            return LHS.HashCode == RHS.HashCode;
        }

        public static bool operator !=(GameStateSwitch LHS, GameStateSwitch RHS)
        {
            return LHS.HashCode != RHS.HashCode;
        }
        #endregion


        public override bool Equals(object obj)
        {
            if (obj is GameStateSwitch && (GameStateSwitch)(obj) == this)
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return this.HashCode;
        }

        #region private fields
        private int mHashCode;
        #endregion


    }


    /// <summary>
    /// The protected constructor means only subclasses can be created.
    /// </summary>
    public abstract class Wrapper
    {
        protected Wrapper() { }
    }

    // Use IntWrapper and FloatWrapper when you need to pass these thigns to functions that require a 
    // reference to the variable they're going to effect, so when you increment it, the thing you
    // passed it to is not expecting any changes.
    public class IntWrapper : Wrapper
    {
        private int m_nValue;// Do not delete this member; this is how it is accessed

        public int Value
        {
            get { return m_nValue; }
            set { m_nValue = value; }
        }

        public IntWrapper() { }
        public IntWrapper(int nInitialValue)
        {
            m_nValue = nInitialValue;
        }
    }
}
