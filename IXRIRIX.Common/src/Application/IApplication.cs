/*
 * Contract for restarting the application softly or ending it.
 */
namespace IXRIRIX.Common.Application;

public interface IApplication
{
	void SoftRestart();
	void End();
}
