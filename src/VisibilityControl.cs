/*
 * Unity component that ties a Vectrosity VectorLine to its GameObject's visibility. Setup
 * registers the line with VectorManager. Becoming visible activates and redraws the line, becoming
 * invisible deactivates it, and destruction unregisters and destroys it only once.
 */
using UnityEngine;

[AddComponentMenu( "Vectrosity/VisibilityControl" )]

public class VisibilityControl : MonoBehaviour
{
	bool destroyed = false;

	RefInt m_objectNumber;
	public RefInt objectNumber { get { return m_objectNumber; } }

	VectorLine vectorLine;

	public void Setup( VectorLine line, bool makeBounds )
	{
		if ( makeBounds )
		{
			VectorManager.SetupBoundsMesh( gameObject, line );
		}
		VectorManager.VisibilitySetup( transform, line, out m_objectNumber );
		vectorLine = line;
	}
	
	void OnBecameVisible()
	{
		Vector.Active( vectorLine, true );
		VectorManager.DrawArrayLine2( m_objectNumber.i );
	}

	void OnBecameInvisible()
	{
		Vector.Active( vectorLine, false );
	}

	void OnDestroy()
	{
		if ( !destroyed )
		{
			destroyed = true;
			VectorManager.VisibilityRemove( m_objectNumber.i );
			Vector.DestroyLine( ref vectorLine );
		}
	}


}
