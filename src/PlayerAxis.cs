/*
 * Bundles four independent Axis instances for forward, sideways, lookFront and lookSideways input.
 */
using Acme.Joys;

public class PlayerAxis
{
	public Axis forward = new Axis();
	public Axis sideways = new Axis();
	public Axis lookFront = new Axis();
	public Axis lookSideways = new Axis();

}
