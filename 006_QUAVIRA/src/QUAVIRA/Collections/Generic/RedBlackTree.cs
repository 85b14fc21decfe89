/*
 * Keeps values in sorted order in a red-black tree and hands each caller the node that holds its
 * value, so that node can later be passed to Remove. Add walks down to a leaf, links a red node
 * there and lets FixAfterAdd recolour and rotate until the red-black rules hold again. Remove
 * first trades a two-child node with its in-order successor, then unlinks it and calls
 * FixAfterRemove when a black node is lost. Whole nodes are relinked rather than values copied
 * between them, so a node handle stays tied to its value. ForwardEnumerator steps through the tree
 * by following parent links.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QUAVIRA.Collections.Generic
{
    /// <summary>
    /// Sorted collection kept in a red-black tree: adding and removing take O(log n). Equal
    /// values are allowed; a new value goes after those equal to it. Values are ordered by the
    /// comparer given, or by their own CompareTo. A node keeps its value until it is removed.
    /// </summary>
    public class RedBlackTree<T> : IEnumerable<T>
    {
        /// <summary>
        /// Decides where Add places each new value and which node TryAdd counts as equal.
        /// </summary>
        private readonly IComparer<T> comparer;
        /// <summary>
        /// Null only while the tree is empty; every other node is reached from here through Left
        /// and Right.
        /// </summary>
        private Node root;
        /// <summary>
        /// Only Add and Remove change this count.
        /// </summary>
        private int count;

        public RedBlackTree()
            : this(Comparer<T>.Default)
        {
        }

        public RedBlackTree(IComparer<T> comparer)
        {
            this.comparer = comparer;
        }

        /// <summary>
        /// The top of the tree, or null when it is empty.
        /// </summary>
        protected Node Root
        {
            get { return root; }
        }

        public int Count
        {
            get { return count; }
        }

        /// <summary>
        /// Goes left only when the value compares strictly less, so a value equal to one already
        /// held goes right and sorts after it; for example, adding 5 to a tree holding one 5 puts
        /// the new node in that node's right subtree.
        /// </summary>
        public Node Add(T value)
        {
            Node parent = null;
            Node current = root;
            bool left = false;
            while (current != null)
            {
                parent = current;
                left = comparer.Compare(value, current.Value) < 0;
                current = left ? current.Left : current.Right;
            }
            // The new node is red so no path gains a black node; the only rule it can break is red
            // under red, which FixAfterAdd repairs.
            Node node = new Node(value) { Parent = parent, IsRed = true };
            if (parent == null)
                root = node;
            else if (left)
                parent.Left = node;
            else
                parent.Right = node;
            count++;
            FixAfterAdd(node);
            return node;
        }

        /// <summary>
        /// The node holding a value equal to the one given, or a new node holding it.
        /// </summary>
        public Node TryAdd(T value)
        {
            // Stops at the first equal node on the search path; with duplicates that node need not
            // be the first equal one in order. When no node matches, Add walks down from the root
            // a second time.
            Node current = root;
            while (current != null)
            {
                int c = comparer.Compare(value, current.Value);
                if (c == 0)
                    return current;
                current = c < 0 ? current.Left : current.Right;
            }
            return Add(value);
        }

        /// <summary>
        /// The node must belong to this tree; its colour and position may change during the swap,
        /// but its value does not.
        /// </summary>
        public void Remove(Node node)
        {
            // A node with two children trades places with its successor, which has at most one,
            // so that callers holding nodes keep them.
            if (node.Left != null && node.Right != null)
                SwapWithSuccessor(node);
            // After the swap the node has at most one child, so it can be spliced out directly.
            Node child = node.Left ?? node.Right;
            if (child != null)
            {
                Replace(node, child);
                // A black node with a single child has a red child in a valid tree, so
                // FixAfterRemove only paints that child black and stops.
                if (!node.IsRed)
                    FixAfterRemove(child);
            }
            else if (node.Parent == null)
            {
                root = null;
            }
            else
            {
                // Repair runs before unlinking because FixAfterRemove uses the removed leaf's
                // Parent link to find its sibling, with the leaf standing in for the missing
                // black.
                if (!node.IsRed)
                    FixAfterRemove(node);
                Replace(node, null);
            }
            count--;
        }

        /// <summary>
        /// The successor is the leftmost node of the right subtree and so has no left child.
        /// Colours are swapped too, so each position in the tree keeps its colour and only the node
        /// objects move.
        /// </summary>
        private void SwapWithSuccessor(Node node)
        {
            Node successor = node.Right.GetLeftMost();
            Node successorParent = successor.Parent;
            Node successorRight = successor.Right;
            bool isRed = node.IsRed;
            node.IsRed = successor.IsRed;
            successor.IsRed = isRed;
            Replace(node, successor);
            successor.Left = node.Left;
            successor.Left.Parent = successor;
            // When the successor is the node's own right child, the node hangs straight under it;
            // otherwise the node takes the successor's old place as the left child of
            // successorParent.
            if (successorParent == node)
            {
                successor.Right = node;
            }
            else
            {
                successor.Right = node.Right;
                successor.Right.Parent = successor;
                successorParent.Left = node;
            }
            node.Parent = successorParent == node ? successor : successorParent;
            // The successor had no left child, so the node now has at most the successor's old
            // right child.
            node.Left = null;
            node.Right = successorRight;
            if (successorRight != null)
                successorRight.Parent = node;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new ForwardEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Relinks the parent side only; the node's own Left, Right and Parent stay as they were. A
        /// null replacement detaches the node.
        /// </summary>
        private void Replace(Node node, Node replacement)
        {
            if (replacement != null)
                replacement.Parent = node.Parent;
            if (node.Parent == null)
                root = replacement;
            else if (node == node.Parent.Left)
                node.Parent.Left = replacement;
            else
                node.Parent.Right = replacement;
        }

        private static bool IsRed(Node node)
        {
            return node != null && node.IsRed;
        }

        /// <summary>
        /// The right child rises into the node's place and the node becomes its left child;
        /// in-order sequence is unchanged. The node must have a right child.
        /// </summary>
        private void RotateLeft(Node node)
        {
            Node right = node.Right;
            node.Right = right.Left;
            if (right.Left != null)
                right.Left.Parent = node;
            Replace(node, right);
            right.Left = node;
            node.Parent = right;
        }

        private void RotateRight(Node node)
        {
            Node left = node.Left;
            node.Left = left.Right;
            if (left.Right != null)
                left.Right.Parent = node;
            Replace(node, left);
            left.Right = node;
            node.Parent = left;
        }

        private void FixAfterAdd(Node node)
        {
            // A red parent is never the root, because the root is painted black below, so
            // grandParent is never null here.
            while (node != root && IsRed(node.Parent))
            {
                Node parent = node.Parent;
                Node grandParent = parent.Parent;
                bool parentIsLeft = parent == grandParent.Left;
                Node uncle = parentIsLeft ? grandParent.Right : grandParent.Left;
                // Red uncle: recolouring removes the red-red pair here but may create one higher
                // up, so the check moves two levels up.
                if (IsRed(uncle))
                {
                    parent.IsRed = false;
                    uncle.IsRed = false;
                    grandParent.IsRed = true;
                    node = grandParent;
                    continue;
                }
                // Inner grandchild: rotating at the parent turns it into the outer case, and the
                // node and parent change roles.
                if (parentIsLeft && node == parent.Right)
                {
                    RotateLeft(parent);
                    node = parent;
                    parent = node.Parent;
                }
                else if (!parentIsLeft && node == parent.Left)
                {
                    RotateRight(parent);
                    node = parent;
                    parent = node.Parent;
                }
                // Outer case: after the rotation at the grandparent the black parent heads the
                // subtree, so the loop ends.
                parent.IsRed = false;
                grandParent.IsRed = true;
                if (parentIsLeft)
                    RotateRight(grandParent);
                else
                    RotateLeft(grandParent);
            }
            // Recolouring can leave the root red; painting it black adds one black node to every
            // path equally.
            root.IsRed = false;
        }

        /// <summary>
        /// The node heads a subtree that is one black node short on each path. A red node ends the
        /// loop and is painted black at the end.
        /// </summary>
        private void FixAfterRemove(Node node)
        {
            while (node != root && !IsRed(node))
            {
                Node parent = node.Parent;
                bool isLeft = node == parent.Left;
                Node sibling = isLeft ? parent.Right : parent.Left;
                // A red sibling is rotated above the parent so the new sibling is black, which is
                // what the cases below need.
                if (IsRed(sibling))
                {
                    sibling.IsRed = false;
                    parent.IsRed = true;
                    if (isLeft)
                        RotateLeft(parent);
                    else
                        RotateRight(parent);
                    sibling = isLeft ? parent.Right : parent.Left;
                }
                // Both nephews black: painting the sibling red evens the two sides, and the
                // shortfall moves up to the parent.
                if (!IsRed(sibling.Left) && !IsRed(sibling.Right))
                {
                    sibling.IsRed = true;
                    node = parent;
                    continue;
                }
                // Near nephew red and far nephew black: rotating at the sibling makes the far
                // nephew red for the final case.
                if (isLeft && !IsRed(sibling.Right))
                {
                    sibling.Left.IsRed = false;
                    sibling.IsRed = true;
                    RotateRight(sibling);
                    sibling = parent.Right;
                }
                else if (!isLeft && !IsRed(sibling.Left))
                {
                    sibling.Right.IsRed = false;
                    sibling.IsRed = true;
                    RotateLeft(sibling);
                    sibling = parent.Left;
                }
                // The sibling takes the parent's place and colour and its far child turns black,
                // which restores the missing black. Setting node to root ends the loop.
                sibling.IsRed = parent.IsRed;
                parent.IsRed = false;
                if (isLeft)
                {
                    sibling.Right.IsRed = false;
                    RotateLeft(parent);
                }
                else
                {
                    sibling.Left.IsRed = false;
                    RotateRight(parent);
                }
                node = root;
            }
            node.IsRed = false;
        }

        /// <summary>
        /// A node of the tree, holding one value.
        /// </summary>
        public class Node
        {
            internal Node(T value)
            {
                Value = value;
            }

            /// <summary>
            /// Set once when the node is built; the link fields are internal so only tree code
            /// relinks nodes.
            /// </summary>
            public T Value { get; }

            internal Node Left;
            internal Node Right;
            internal Node Parent;
            internal bool IsRed;

            /// <summary>
            /// The node with the smallest value below (and including) this one.
            /// </summary>
            public Node GetLeftMost()
            {
                Node node = this;
                while (node.Left != null)
                    node = node.Left;
                return node;
            }

            private Node GetRightMost()
            {
                Node node = this;
                while (node.Right != null)
                    node = node.Right;
                return node;
            }

            /// <summary>
            /// The node that follows this one in order, or null.
            /// </summary>
            internal Node GetNext()
            {
                // Without a right subtree, climbs while coming up from a right child; the first
                // ancestor reached from its left is next. For example, in a tree of 1, 2 and 3
                // with 2 at the top, the next node after 1 is 2, and after 3 there is none.
                if (Right != null)
                    return Right.GetLeftMost();
                Node node = this;
                while (node.Parent != null && node == node.Parent.Right)
                    node = node.Parent;
                return node.Parent;
            }

            /// <summary>
            /// Mirror of GetNext: the rightmost node on the left, or the first ancestor reached
            /// from its right.
            /// </summary>
            internal Node GetPrevious()
            {
                if (Left != null)
                    return Left.GetRightMost();
                Node node = this;
                while (node.Parent != null && node == node.Parent.Left)
                    node = node.Parent;
                return node.Parent;
            }
        }

        /// <summary>
        /// Walks the tree in order from the first node, or both ways from the node it is set on.
        /// Values added while it walks are met where they sort.
        /// </summary>
        public class ForwardEnumerator : IEnumerator<T>
        {
            private readonly RedBlackTree<T> tree;
            private Node current;
            /// <summary>
            /// Tells a fresh or reset enumerator, whose first MoveNext goes to the smallest node,
            /// from one that has moved.
            /// </summary>
            private bool started;

            public ForwardEnumerator(RedBlackTree<T> tree)
            {
                this.tree = tree;
            }

            public Node CurrentNode
            {
                get { return current; }
                // Placing the enumerator on a node makes MoveNext and MovePrevious step from that
                // node.
                set
                {
                    current = value;
                    started = true;
                }
            }

            public T Current
            {
                get { return current.Value; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                Node next = started ? current?.GetNext() : tree.root?.GetLeftMost();
                return MoveTo(next);
            }

            public bool MovePrevious()
            {
                return MoveTo(current?.GetPrevious());
            }

            /// <summary>
            /// On null the current node is kept, so at the end it stays on the last node, and a
            /// later MoveNext finds values added after it.
            /// </summary>
            private bool MoveTo(Node node)
            {
                if (node == null)
                    return false;
                current = node;
                started = true;
                return true;
            }

            public void Reset()
            {
                current = null;
                started = false;
            }

            public void Dispose()
            {
            }
        }
    }
}
