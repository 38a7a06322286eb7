/*
 * Reads all assembly sequences of the display part and builds a Sequenza for each one. Each
 * Sequenza appends its snapshots to Assy.PLL, and the Sequenza objects themselves are not kept.
 */
using NXOpen;

namespace NX2Bly3dLib2
{
	internal class Sequenze
	{
		NXOpen.UF.UFSession nxus;
		NX2Bly_ nx2bly;
		int num_seqs;
		Tag[] seqs;

		public Sequenze(NX2Bly_ nx2bly_, MileLin.AssemblyBly Assy)
		{
            nx2bly = nx2bly_;
            nxus=NX2Bly_.nxus;
            LeggiSequenze(Assy);
        }

		void LeggiSequenze(MileLin.AssemblyBly Assy)
		{
			nxus.Assem.AskSequencesInPart(nxus.Part.AskDisplayPart(),out num_seqs,out seqs);
            foreach (Tag seq in seqs)
            {
                Sequenza Seq = new Sequenza(seq,nx2bly, Assy);
            }
		}
	}
}
