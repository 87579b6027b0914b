/*
 * A mutable two-field generic holder; Clone builds a new pair from the current X and Y.
 */
namespace AlvoRo {
    public class Pair<D, I> {
        public D X;
        public I Y;

        public Pair(D nD, I nI) {
            this.X = nD;
            this.Y = nI;
        }

        public Pair<D, I> Clone() {
            return new Pair<D, I>(this.X, this.Y);
        }
    }
}
